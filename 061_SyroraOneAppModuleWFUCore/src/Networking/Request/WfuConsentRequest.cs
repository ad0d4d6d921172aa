/*
 * Immutable consent payload holding instrument identity, firmware and app versions, the instrument
 * serial number, market and software revision. Each primary-constructor parameter is copied once
 * into a get-only property, so values cannot change after construction.
 */
namespace Syrora.OneApp.Module.WFU.Core.Networking.Request;

/// <summary>
/// Model precedes brand, and both are uint. A caller passing arguments by position with the two
/// swapped would still compile and send them reversed.
/// </summary>
public class WfuConsentRequest(
    string productCategory,
    uint internalInstrumentModel,
    int brandedProductModelVersion,
    uint internalInstrumentBrand,
    uint genericModel,
    int genericModelVersion,
    uint hardwarePlatformConfiguration,
    int hardwarePlatformConfigurationVersion,
    string primaryAppVersion,
    string maintenanceAppVersion,
    string applicationVersion,
    string applicationType,
    string serialNumber,
    string marketInfo,
    string softwareRevisionString)
{
    public string ProductCategory { get; } = productCategory;
    public uint InternalInstrumentModel { get; } = internalInstrumentModel;
    /// <summary>
    /// Version fields are int, holding only the major number computed by the builder, while
    /// identity fields are uint.
    /// </summary>
    public int BrandedProductModelVersion { get; } = brandedProductModelVersion;
    public uint InternalInstrumentBrand { get; } = internalInstrumentBrand;
    public uint GenericModel { get; } = genericModel;
    public int GenericModelVersion { get; } = genericModelVersion;
    public uint HardwarePlatformConfiguration { get; } = hardwarePlatformConfiguration;
    public int HardwarePlatformConfigurationVersion { get; } = hardwarePlatformConfigurationVersion;
    public string PrimaryAppVersion { get; } = primaryAppVersion;
    public string MaintenanceAppVersion { get; } = maintenanceAppVersion;
    public string ApplicationVersion { get; } = applicationVersion;
    public string ApplicationType { get; } = applicationType;
    /// <summary>
    /// Holds the instrument's actual serial number, unlike the availability request, which sends a
    /// fixed placeholder.
    /// </summary>
    public string SerialNumber { get; } = serialNumber;
    public string MarketInfo { get; } = marketInfo;
    public string SoftwareRevisionString { get; } = softwareRevisionString;
}
