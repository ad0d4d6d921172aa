/*
 * Internal synchronous detection returning one string dictionary, not a collection.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.MediumService.Common;

internal interface IMediumControllerDetectProgrammingDevice
{
    IDictionary<string, string> DetectProgrammingDevice();
}
