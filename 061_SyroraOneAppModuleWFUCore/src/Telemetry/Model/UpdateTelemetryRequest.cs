/*
 * Describes the JSON body through System.Text.Json attributes, so each wire name is fixed by
 * JsonPropertyName and renaming a C# property leaves the JSON unchanged. The sixteen positional
 * values must all be given at construction. The four optional sections are settable afterwards, so
 * a report can be created first and enriched later. Records compare by value across all of these
 * members.
 */
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Module.WFU.Core.Telemetry.Model;

/// <summary>
/// The update started/ended/failed report sent to the firmware update service (NetworkRequestBuilder builds it);
/// the start report adds the phone and app details, the failure report the reason.
/// </summary>
public sealed record UpdateTelemetryRequest(
    [property: JsonPropertyName("UpdateToken")] string UpdateToken,
    [property: JsonPropertyName("UpdatePackageUid")] string UpdatePackageUid,
    [property: JsonPropertyName("SoftwareRevision")] string SoftwareRevision,
    [property: JsonPropertyName("ApplicationType")] string ApplicationType,
    [property: JsonPropertyName("ApplicationVersion")] string ApplicationVersion,
    [property: JsonPropertyName("MarketInfo")] string MarketInfo,
    [property: JsonPropertyName("ProductCategory")] string ProductCategory,
    [property: JsonPropertyName("BrandedProductModelVersion")] int BrandedProductModelVersion,
    [property: JsonPropertyName("InternalInstrumentBrand")] int InternalInstrumentBrand,
    [property: JsonPropertyName("InternalInstrumentModel")] int InternalInstrumentModel,
    [property: JsonPropertyName("GenericModel")] int GenericModel,
    [property: JsonPropertyName("GenericModelVersion")] int GenericModelVersion,
    [property: JsonPropertyName("SerialNumber")] string SerialNumber,
    [property: JsonPropertyName("PrimaryAppVersion")] string PrimaryAppVersion,
    [property: JsonPropertyName("MaintenanceAppVersion")] string MaintenanceAppVersion,
    [property: JsonPropertyName("Timestamp")] string Timestamp)
{
    /// <summary>
    /// Settable after construction; with default serializer options a null value is still written
    /// as JSON null, not omitted.
    /// </summary>
    [JsonPropertyName("FailureReasonInfo")]
    public FailureReasonInfo? FailureReasonInfo { get; set; }

    /// <summary>
    /// Filled separately from the positional values, so one base record can serve start, end and
    /// failure reports.
    /// </summary>
    [JsonPropertyName("DeviceInfo")]
    public DeviceInfo? DeviceInfo { get; set; }

    [JsonPropertyName("AppInfo")]
    public AppInfo? AppInfo { get; set; }

    /// <summary>
    /// A plain string, unlike the three nested sections above; it stays null unless set.
    /// </summary>
    [JsonPropertyName("HiDfuServerVersion")]
    public string? HiDfuServerVersion { get; set; }
}

/// <summary>
/// All three strings are required positionally and are written as one nested FailureReasonInfo
/// object.
/// </summary>
public sealed record FailureReasonInfo(
    [property: JsonPropertyName("ErrorMessage")] string ErrorMessage,
    [property: JsonPropertyName("ErrorDetails")] string ErrorDetails,
    [property: JsonPropertyName("UpdateStateName")] string UpdateStateName);

/// <summary>
/// Serialized as a nested DeviceInfo object; every member is required at construction.
/// </summary>
public sealed record DeviceInfo(
    [property: JsonPropertyName("OsVersion")] string OsVersion,
    [property: JsonPropertyName("DeviceModel")] string DeviceModel,
    [property: JsonPropertyName("DeviceManufacturer")] string DeviceManufacturer,
    [property: JsonPropertyName("Platform")] string Platform,
    [property: JsonPropertyName("SecurityPatch")] string SecurityPatch);

/// <summary>
/// Its ApplicationVersion sits inside the AppInfo object, so it does not collide with the top-level
/// ApplicationVersion.
/// </summary>
public sealed record AppInfo(
    [property: JsonPropertyName("UserCountry")] string UserCountry,
    [property: JsonPropertyName("ApplicationName")] string ApplicationName,
    [property: JsonPropertyName("ApplicationVersion")] string ApplicationVersion,
    [property: JsonPropertyName("Bucket")] string Bucket);
