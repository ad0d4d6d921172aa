using System.Runtime.Serialization;

namespace Syrora.MpHal.DeviceUpdateManager;

/// <summary>
///     Device data update package for the Hearing Instrument.
/// </summary>
[DataContract]
public class DeviceDataUpdatePackage
{
    /// <summary>
    ///     Gets or sets the file content of the generic and component device data update package in JSON format.
    /// </summary>
    /// <value>The file content of the device update package in JSON format.</value>
    [DataMember]
    public string? UpdatePackageJson { get; set; }
}
