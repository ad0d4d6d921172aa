using System;
using System.Runtime.Serialization;

namespace Syrora.MpHal.DeviceUpdateManager;

/// <summary>
///     Device FW Update package for the hearing instrument.
/// </summary>
[DataContract]
public class UpdatePackage
{
    /// <summary>
    ///     Gets or sets the unique updatepackage identifier
    /// </summary>
    /// <value>The unique updatepackage identifier.</value>
    [DataMember]
    public Guid UpdateId { get; set; }

    /// <summary>
    ///     Gets or sets the firmware image.
    /// </summary>
    /// <value>The firmware image.</value>
    [DataMember]
    public byte[]? FirmwareImage { get; set; }

    /// <summary>
    ///     Gets or sets the driver route.
    /// </summary>
    /// <value>The driver route.</value>
    [DataMember]
    public byte[]? DriverRoute { get; set; }

    /// <summary>
    ///     Gets or sets the driver bytes.
    /// </summary>
    /// <value>The driver bytes.</value>
    [DataMember]
    public byte[]? DriverBytes { get; set; }

    /// <summary>
    ///     Gets or sets the magic word.
    /// </summary>
    /// <value>The magic word.</value>
    [DataMember]
    public byte[]? MagicWord { get; set; }

    /// <summary>
    /// Get or sets which Vendor Transaction Layer to use
    /// </summary>
    [DataMember]
    public string? Vent { get; set; }
}
