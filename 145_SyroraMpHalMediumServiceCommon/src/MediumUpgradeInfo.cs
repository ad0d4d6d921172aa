using System;

namespace Syrora.MpHal.MediumService.Common;

/// <summary>
/// Information about currently installed version and newest available version
/// </summary>
public class MediumUpgradeInfo
{
    /// <summary>
    /// Current version of Medium Nibelung Dll on hearing instruments
    /// </summary>
    public Version CurrentVersion { get; set; }

    /// <summary>
    /// Newest available version of Medium Nibelung Dll
    /// </summary>
    public Version AvailableVersion { get; set; }

    /// <summary>
    /// Flag whether the Current version of the Nibelung Dll on hearing instruments
    /// can be upgraded to.
    /// </summary>
    public bool CanBeUpgraded { get; set; }

    /// <summary>
    /// Serial number of Dll in file system
    /// </summary>
    public string SerialNumber { get; set; }

    /// <summary>
    /// Version of Nibelung Dll
    /// </summary>
    public string NibelungDllVersion { get; set; }
}
