/*
 * Exposes the HIID-related parts of the hardware abstraction model, keyed by HIID version: the
 * compatible interface, memory map, mappings, readers and writers. Every lookup except the
 * interface info forwards straight to the query model and returns its XML unchanged. The interface
 * info is converted by Converter into HiidInterfaceInfo, keeping only its document and version.
 */
using Syrora.MpConfig;
using Syrora.MpHal.HardwareAbstractionBridge.Extensions;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using System;
using System.Xml.Linq;

namespace Syrora.MpHal.HardwareAbstractionBridge.Providers;

internal class HiidModelProvider(IQueryHardwareAbstractionModel configurationModel) : IHiidModelProvider
{
    private readonly IQueryHardwareAbstractionModel configurationModel = configurationModel ?? throw new ArgumentNullException(nameof(configurationModel));

    /// <summary>
    /// Null when the configuration holds no HIID interface compatible with the version.
    /// </summary>
    public HiidInterfaceInfo GetCompatibleHiidInterface(Version hiidVersion)
        => configurationModel.GetCompatibleHiidInterface(hiidVersion) is { } hiidInterface ? Converter.ToHiidInterfaceInfo(hiidInterface) : null;

    /// <summary>
    /// Each lookup has two overloads, one taking the version alone and one also taking
    /// esPlatformTargetUid. The query model alone decides how the extra UID changes the result.
    /// </summary>
    public XElement GetHiidMemoryMap(Version hiidVersion)
        => configurationModel.GetHiidMemoryMap(hiidVersion);

    public XElement GetHiidMemoryMap(Version hiidVersion, int esPlatformTargetUid)
        => configurationModel.GetHiidMemoryMap(hiidVersion, esPlatformTargetUid);

    public XElement GetHiidMappings(Version hiidVersion)
        => configurationModel.GetHiidMappings(hiidVersion);

    public XElement GetHiidMappings(Version hiidVersion, int esPlatformTargetUid)
        => configurationModel.GetHiidMappings(hiidVersion, esPlatformTargetUid);

    /// <summary>
    /// Readers and writers come back as arrays of elements, unlike the single-element memory maps
    /// and mappings.
    /// </summary>
    public XElement[] GetHiidReaders(Version hiidVersion)
        => configurationModel.GetHiidReaders(hiidVersion);

    public XElement[] GetHiidReaders(Version hiidVersion, int esPlatformTargetUid)
        => configurationModel.GetHiidReaders(hiidVersion, esPlatformTargetUid);

    public XElement[] GetHiidWriters(Version hiidVersion)
        => configurationModel.GetHiidWriters(hiidVersion);

    public XElement[] GetHiidWriters(Version hiidVersion, int esPlatformTargetUid)
        => configurationModel.GetHiidWriters(hiidVersion, esPlatformTargetUid);
}
