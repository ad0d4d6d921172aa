/*
 * Returns the action collection for a hiid property dictionary; ActionCollectionFactory implements
 * it as a container singleton.
 */
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.LoggingInterface;
using System.Collections.Generic;

namespace Syrora.MpHal.WorkflowProcessor;

internal interface IActionCollectionFactory
{
    IActionCollection GetOrCreate(IReadOnlyDictionary<string, object> hiidProperties);
}
