using System.Runtime.Serialization;

namespace Syrora.MpHal.DeviceUpdateManager;

/// <summary>
/// A container class used to store update packages for primary and maintenance application and associated meta-information
/// </summary>
[DataContract]
public class CombinedUpdatePackage
{
    /// <summary>
    /// Identification data of device types that the update package is intended for
    /// </summary>
    [DataMember]
    public UpdatePackageIdentificationData? IdentificationData { get; set; }

    /// <summary>
    /// File contents of the primary update package in JSON format
    /// </summary>
    [DataMember]
    public string? PrimaryUpdatePackageJson { get; set; }

    /// <summary>
    /// File content of the maintenance update package in JSON format
    /// </summary>
    [DataMember]
    public string? MaintenanceUpdatePackageJson { get; set; }
}
