/*
 * Looks up XML models by a Version: the compatible interface document, memory map, mappings,
 * readers and writers. Each of the last four has a second overload that also takes a platform
 * target id. Readers and writers come back as arrays.
 */
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using System;
using System.Xml.Linq;

namespace Syrora.MpHal.HardwareAbstractionInterfaces
{
    public interface IHiidModelProvider
    {
        HiidInterfaceInfo GetCompatibleHiidInterface(Version hiidVersion);
        XElement GetHiidMemoryMap(Version hiidVersion);
        XElement GetHiidMemoryMap(Version hiidVersion, int esPlatformTargetUid);
        XElement GetHiidMappings(Version hiidVersion);
        XElement GetHiidMappings(Version hiidVersion, int esPlatformTargetUid);
        XElement[] GetHiidReaders(Version hiidVersion);
        XElement[] GetHiidReaders(Version hiidVersion, int esPlatformTargetUid);
        XElement[] GetHiidWriters(Version hiidVersion);
        XElement[] GetHiidWriters(Version hiidVersion, int esPlatformTargetUid);
    }
}
