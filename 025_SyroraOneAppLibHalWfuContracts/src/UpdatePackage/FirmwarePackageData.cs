/*
 * Immutable descriptor of a firmware package, giving its product category, brand, model, hardware
 * platform and version numbers.
 */
namespace Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdatePackage;

public sealed class FirmwarePackageData
{
    /// <summary>
    /// Stores every argument as given with no checks, so null strings or any integer values pass
    /// through unchanged.
    /// </summary>
    public FirmwarePackageData(string productCategory, int internalInstrumentBrand, int internalInstrumentModel, int brandedProductModelVersion, int genericModel, int genericModelVersion, int hardwarePlatformConfiguration, int hardwarePlatformConfigurationVersion, string maintenanceAppVersion, string primaryAppVersion, string releasePackageVersion, string softwareRevisionString)
    {
        ProductCategory = productCategory;
        InternalInstrumentBrand = internalInstrumentBrand;
        InternalInstrumentModel = internalInstrumentModel;
        BrandedProductModelVersion = brandedProductModelVersion;
        GenericModel = genericModel;
        GenericModelVersion = genericModelVersion;
        HardwarePlatformConfiguration = hardwarePlatformConfiguration;
        HardwarePlatformConfigurationVersion = hardwarePlatformConfigurationVersion;
        MaintenanceAppVersion = maintenanceAppVersion;
        PrimaryAppVersion = primaryAppVersion;
        ReleasePackageVersion = releasePackageVersion;
        SoftwareRevisionString = softwareRevisionString;
    }

    /// <summary>
    /// Brand, model and platform identifiers below are plain integers with their own version
    /// integers.
    /// </summary>
    public string ProductCategory { get; }
    public int InternalInstrumentBrand { get; }
    public int InternalInstrumentModel { get; }
    public int BrandedProductModelVersion { get; }
    public int GenericModel { get; }
    public int GenericModelVersion { get; }
    public int HardwarePlatformConfiguration { get; }
    public int HardwarePlatformConfigurationVersion { get; }
    /// <summary>
    /// App and release versions are kept as strings, not Version objects, so ordering them compares
    /// text unless they are parsed first.
    /// </summary>
    public string MaintenanceAppVersion { get; }
    public string PrimaryAppVersion { get; }
    public string ReleasePackageVersion { get; }
    public string SoftwareRevisionString { get; }
}
