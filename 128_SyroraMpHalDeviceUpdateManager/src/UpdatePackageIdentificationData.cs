using System.Runtime.Serialization;

namespace Syrora.MpHal.DeviceUpdateManager;

/// <summary>
///     Meta data on the FW update package for the Hearing Instrument.
/// </summary>
/// <remarks>
///     The data is stored separately from the <see cref="UpdatePackage"/>
/// </remarks>
[DataContract]
public class UpdatePackageIdentificationData
{
    /// <summary>
    ///     Gets or sets the product category
    /// </summary>
    /// <value>The product category</value>
    [DataMember]
    public string? ProductCategory { get; set; }

    /// <summary>
    ///     Gets or sets the internal instrument brand.
    /// </summary>
    /// <value>The internal instrument brand.</value>
    [DataMember]
    public int InternalInstrumentBrand { get; set; }

    /// <summary>
    ///     Gets or sets the internal instrument model.
    /// </summary>
    /// <value>The internal instrument model.</value>
    [DataMember]
    public int InternalInstrumentModel { get; set; }

    /// <summary>
    ///     Gets or sets the branded product model version.
    /// </summary>
    /// <value>The branded product model version.</value>
    [DataMember]
    public int BrandedProductModelVersion { get; set; }

    /// <summary>
    ///     Gets or sets the generic model.
    /// </summary>
    /// <value>The generic model.</value>
    [DataMember]
    public int GenericModel { get; set; }

    /// <summary>
    ///     Gets or sets the generic model version.
    /// </summary>
    /// <value>The generic generic model version.</value>
    [DataMember]
    public int GenericModelVersion { get; set; }

    /// <summary>
    ///     Gets or sets the hardware platform configuration.
    /// </summary>
    /// <value>The hardware platform configuration.</value>
    [DataMember]
    public int HardwarePlatformConfiguration { get; set; }

    /// <summary>
    /// Get the version of the hardware platform configuration
    /// </summary>
    [DataMember]
    public int HardwarePlatformConfigurationVersion { get; set; }

    /// <summary>
    ///     Gets or sets the maintenance app version.
    /// </summary>
    /// <value>The maintenance app version.</value>
    [DataMember]
    public string? MaintenanceAppVersion { get; set; }

    /// <summary>
    ///     Gets or sets the primary app version.
    /// </summary>
    /// <value>The primary app version.</value>
    [DataMember]
    public string? PrimaryAppVersion { get; set; }

    /// <summary>
    ///     Gets or sets the release package version.
    /// </summary>
    /// <value>The release package version.</value>
    [DataMember]
    public string? ReleasePackageVersion { get; set; }

    /// <summary>
    ///     Gets or sets the software revision string.
    /// </summary>
    /// <value>The software revision string.</value>
    [DataMember]
    public string? SoftwareRevisionString { get; set; }
}
