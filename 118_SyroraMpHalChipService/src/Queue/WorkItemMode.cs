/*
 * Two modes for fetching a work item: Normal or ForceRetreiveBackground.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.Queue
{
    internal enum WorkItemMode
    {
        Normal,
        ForceRetreiveBackground
    }
}
