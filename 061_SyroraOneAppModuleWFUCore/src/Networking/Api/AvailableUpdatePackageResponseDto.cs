/*
 * Receives the available-update-package response, with instrument identity numbers, version
 * strings, release text and a nested Blob. Each JsonPropertyName pins the wire key to the exact
 * spelling shown, so the keys stay the same under any serializer naming policy and do not follow a
 * property rename.
 */
using System.Text.Json.Serialization;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;

namespace Syrora.OneApp.Module.WFU.Core.Networking.Api;

public class AvailableUpdatePackageResponseDto
{
    [JsonPropertyName("UpdatePackageUid")]
    public string UpdatePackageUid { get; set; }

    [JsonPropertyName("ProductCategory")]
    public string ProductCategory { get; set; }

    /// <summary>
    /// Identity and model fields are ints here, so a JSON value that is not an integer fails
    /// deserialization instead of being coerced.
    /// </summary>
    [JsonPropertyName("InternalInstrumentBrand")]
    public int InternalInstrumentBrand { get; set; }

    [JsonPropertyName("InternalInstrumentModel")]
    public int InternalInstrumentModel { get; set; }

    [JsonPropertyName("BrandedProductModelVersion")]
    public int BrandedProductModelVersion { get; set; }

    [JsonPropertyName("GenericModel")]
    public int GenericModel { get; set; }

    [JsonPropertyName("GenericModelVersion")]
    public int GenericModelVersion { get; set; }

    [JsonPropertyName("HardwarePlatformConfiguration")]
    public int HardwarePlatformConfiguration { get; set; }

    [JsonPropertyName("HardwarePlatformConfigurationVersion")]
    public int HardwarePlatformConfigurationVersion { get; set; }

    /// <summary>
    /// Version fields arrive as raw strings and are not parsed into a version type here.
    /// </summary>
    [JsonPropertyName("PrimaryAppVersion")]
    public string PrimaryAppVersion { get; set; }

    [JsonPropertyName("MaintenanceAppVersion")]
    public string MaintenanceAppVersion { get; set; }

    [JsonPropertyName("ApplicationVersion")]
    public string ApplicationVersion { get; set; }

    [JsonPropertyName("ReleasePackageVersion")]
    public string ReleasePackageVersion { get; set; }

    [JsonPropertyName("MarketInfo")]
    public string MarketInfo { get; set; }

    [JsonPropertyName("ReleaseNote")]
    public string ReleaseNote { get; set; }

    [JsonPropertyName("SoftwareRevisionString")]
    public string SoftwareRevisionString { get; set; }

    /// <summary>
    /// Missing keys leave this false and the string properties null, since the class sets no
    /// defaults.
    /// </summary>
    [JsonPropertyName("AdditionalUpdatesAvailable")]
    public bool AdditionalUpdatesAvailable { get; set; }

    /// <summary>
    /// Nested object deserialized into the Blob type from the AvailableData namespace.
    /// </summary>
    [JsonPropertyName("Blob")]
    public Blob Blob { get; set; }
}
