/*
 * Returns a core dump memory map as XML for a hiidProperties dictionary, selected either by a
 * numeric platform target id or by an ApplicationType value.
 */
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Syrora.MpHal.HardwareAbstractionInterfaces
{
    public interface ICoreDumpModelProvider
    {
        XElement GetCoreDumpMemoryMap(IReadOnlyDictionary<string, object> hiidProperties, int esPlatformTargetUid);
        XElement GetCoreDumpMemoryMapByApplicationType(IReadOnlyDictionary<string, object> hiidProperties, ApplicationType applicationType);
    }
}
