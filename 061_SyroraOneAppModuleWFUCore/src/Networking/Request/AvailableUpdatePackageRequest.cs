/*
 * Immutable body for the update-availability query, describing the instrument, its software
 * versions, market and language. JsonConstructor lets System.Text.Json build it through the
 * constructor, matching parameters to properties by name. Each JsonPropertyName fixes the JSON key
 * to the PascalCase property name, whatever naming policy the serializer uses.
 */
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Module.WFU.Core.Networking.Request;

public class AvailableUpdatePackageRequest
{
    /// <summary>
    /// Without this attribute the get-only properties could not be filled on deserialization.
    /// </summary>
    [JsonConstructor]
    public AvailableUpdatePackageRequest(string productCategory,
        uint internalInstrumentBrand,
        uint internalInstrumentModel,
        int brandedProductModelVersion,
        uint genericModel,
        int genericModelVersion,
        uint hardwarePlatformConfiguration,
        int hardwarePlatformConfigurationVersion,
        string applicationVersion,
        string serialNumber,
        string marketInfo,
        string applicationType,
        string updateType,
        string primaryAppVersion,
        string maintenanceAppVersion,
        string languageTag)
    {
        // Arguments are stored as given, with no checks, so null strings pass through to the
        // request.
        ProductCategory = productCategory;
        InternalInstrumentBrand = internalInstrumentBrand;
        InternalInstrumentModel = internalInstrumentModel;
        BrandedProductModelVersion = brandedProductModelVersion;
        GenericModel = genericModel;
        GenericModelVersion = genericModelVersion;
        HardwarePlatformConfiguration = hardwarePlatformConfiguration;
        HardwarePlatformConfigurationVersion = hardwarePlatformConfigurationVersion;
        ApplicationVersion = applicationVersion;
        SerialNumber = serialNumber;
        MarketInfo = marketInfo;
        ApplicationType = applicationType;
        UpdateType = updateType;
        PrimaryAppVersion = primaryAppVersion;
        MaintenanceAppVersion = maintenanceAppVersion;
        LanguageTag = languageTag;
    }

    /// <summary>
    /// The key is fixed here, so renaming the property does not change the wire format.
    /// </summary>
    [JsonPropertyName("ProductCategory")]
    public string ProductCategory { get; }

    /// <summary>
    /// The brand, model and platform fields are uint and cannot be negative, while the version
    /// fields are int.
    /// </summary>
    [JsonPropertyName("InternalInstrumentBrand")]
    public uint InternalInstrumentBrand { get; }

    [JsonPropertyName("InternalInstrumentModel")]
    public uint InternalInstrumentModel { get; }

    [JsonPropertyName("BrandedProductModelVersion")]
    public int BrandedProductModelVersion { get; }

    [JsonPropertyName("GenericModel")]
    public uint GenericModel { get; }

    [JsonPropertyName("GenericModelVersion")]
    public int GenericModelVersion { get; }

    [JsonPropertyName("HardwarePlatformConfiguration")]
    public uint HardwarePlatformConfiguration { get; }

    [JsonPropertyName("HardwarePlatformConfigurationVersion")]
    public int HardwarePlatformConfigurationVersion { get; }

    [JsonPropertyName("ApplicationVersion")]
    public string ApplicationVersion { get; }

    [JsonPropertyName("SerialNumber")]
    public string SerialNumber { get; }

    [JsonPropertyName("MarketInfo")]
    public string MarketInfo { get; }

    [JsonPropertyName("ApplicationType")]
    public string ApplicationType { get; }

    [JsonPropertyName("UpdateType")]
    public string UpdateType { get; }

    [JsonPropertyName("PrimaryAppVersion")]
    public string PrimaryAppVersion { get; }

    [JsonPropertyName("MaintenanceAppVersion")]
    public string MaintenanceAppVersion { get; }

    [JsonPropertyName("LanguageTag")]
    public string LanguageTag { get; }
}
