/*
 * Builds the outgoing request objects for the update-availability lookup, for consent and for
 * telemetry. It draws on instrument identification, firmware data, app configuration, device
 * details and locale. Both telemetry variants start from CreateTelemetryRequest and then fill
 * extra properties on the returned object. All versions are written in bracketed comma form, and
 * model and configuration versions are reduced to their major number.
 */
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateInfo;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Caching;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Module.WFU.Core.Telemetry.Model;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;

namespace Syrora.OneApp.Module.WFU.Core.Networking.Request;

public sealed class NetworkRequestBuilder : INetworkRequestBuilder
{
    private readonly IAppConfiguration _appConfiguration;
    private readonly ILocalizer _localizer;
    private readonly IDeviceInfo _deviceInfo;
    private readonly IUserLocalizationParameterProvider _userLocalizationParameterProvider;

    /// <summary>
    /// Sent as the product category in every kind of request built here.
    /// </summary>
    private const string ProductCategory = "HI";
    /// <summary>
    /// The availability request sends this fixed placeholder instead of the instrument's serial
    /// number, while consent and telemetry send the real one.
    /// </summary>
    private const string DefaultSerialNumber = "**** ****";

    public NetworkRequestBuilder(
        IAppConfiguration appConfiguration,
        ILocalizer localizer,
        IDeviceInfo deviceInfo,
        IUserLocalizationParameterProvider userLocalizationParameterProvider)
    {
        _appConfiguration = appConfiguration;
        _localizer = localizer;
        _deviceInfo = deviceInfo;
        _userLocalizationParameterProvider = userLocalizationParameterProvider;
    }

    /// <summary>
    /// Identity fields come from the FirmwarePackageData of the update's network data, and the
    /// serial number comes from updateData. The timestamp is UTC at call time in the "O" round-trip
    /// format.
    /// </summary>
    public UpdateTelemetryRequest CreateTelemetryRequest(Guid updateToken, HiUpdateData updateData)
    {
        var updateNetworkData = updateData.UpdateAvailableNetworkData;
        var device = updateNetworkData.FirmwarePackageData;

        return new UpdateTelemetryRequest(
            updateToken.ToString(),
            updateNetworkData.UpdatePackageUid,
            updateNetworkData.FirmwarePackageData.SoftwareRevisionString,
            _appConfiguration.ApplicationType,
            _appConfiguration.ApplicationVersion.ToHattoriString(),
            _appConfiguration.ApplicationMarketInfo,
            ProductCategory,
            device.BrandedProductModelVersion,
            device.InternalInstrumentBrand,
            device.InternalInstrumentModel,
            device.GenericModel,
            device.GenericModelVersion,
            updateData.SerialNumber,
            FormatHattoriVersionString(device.PrimaryAppVersion),
            FormatHattoriVersionString(device.MaintenanceAppVersion),
            DateTime.UtcNow.ToString("O"));
    }

    /// <summary>
    /// The locale is sent in its dash-separated form, and the firmware versions go through the
    /// four-part ToHattoriString with trimming.
    /// </summary>
    public AvailableUpdatePackageRequest CreateUpdateRequest(IIdentificationData data, IFirmwareData firmwareData)
    {
        return new AvailableUpdatePackageRequest(
            ProductCategory,
            data.InternalInstrumentBrand,
            data.InternalInstrumentModel,
            GetVersionInt(data.BrandedProductModelVersion),
            data.GenericModel,
            GetVersionInt(data.GenericModelVersion),
            data.HardwarePlatformConfiguration,
            GetVersionInt(data.HardwarePlatformConfigurationVersion),
            _appConfiguration.ApplicationVersion.ToHattoriString(),
            DefaultSerialNumber,
            _appConfiguration.ApplicationMarketInfo,
            _appConfiguration.ApplicationType,
            _appConfiguration.WfuUpdateType,
            firmwareData.PrimaryAppVersion.ToHattoriString(),
            firmwareData.MaintenanceAppVersion.ToHattoriString(),
            _localizer.LocaleLanguageCode.DashSeparated);
    }

    public UpdateTelemetryRequest CreateUpdateFailedRequest(UpdateErrorInfo updateErrorInfo, HiUpdateData updateData)
    {
        // Guid.Parse throws FormatException on a malformed token. A valid token is re-serialized
        // by ToString in the lowercase hyphenated form, so differently formatted tokens reach
        // telemetry normalized.
        var request = CreateTelemetryRequest(Guid.Parse(updateErrorInfo.UpdateToken), updateData);
        request.FailureReasonInfo = new FailureReasonInfo(updateErrorInfo.ErrorMessage, updateErrorInfo.ErrorDetails,
            updateErrorInfo.UpdateStateName);

        return request;
    }

    public UpdateTelemetryRequest CreateUpdateStartedRequest(UpdateStatusInfo updateStatusInfo, HiUpdateData updateData,
        string dfuServiceVersion)
    {
        var request = CreateTelemetryRequest(Guid.Parse(updateStatusInfo.UpdateToken), updateData);
        // Only the started report carries device, app and DFU server details, added on top of the
        // shared telemetry fields.
        request.DeviceInfo = new DeviceInfo(_deviceInfo.OsVersion.ToString(), _deviceInfo.DeviceModel,
            _deviceInfo.DeviceManufacturer, _deviceInfo.GetPlatform().ToPlatformName(), _deviceInfo.GetSecurityPatch());
        request.AppInfo = new AppInfo(_userLocalizationParameterProvider.UserCountry,
            _appConfiguration.ApplicationFullName, _appConfiguration.ApplicationVersion.ToString(),
            _deviceInfo.Bucket ?? string.Empty);
        request.HiDfuServerVersion = dfuServiceVersion;
        return request;
    }


    public WfuConsentRequest CreateWfuConsentRequest(IIdentificationData data, IFirmwareData firmwareData)
    {
        // Model comes before brand here, unlike in CreateUpdateRequest, because the arguments
        // follow WfuConsentRequest's constructor order.
        return new WfuConsentRequest(
            ProductCategory,
            data.InternalInstrumentModel,
            GetVersionInt(data.BrandedProductModelVersion),
            data.InternalInstrumentBrand,
            data.GenericModel,
            GetVersionInt(data.GenericModelVersion),
            data.HardwarePlatformConfiguration,
            GetVersionInt(data.HardwarePlatformConfigurationVersion),
            firmwareData.PrimaryAppVersion.ToHattoriString(),
            firmwareData.MaintenanceAppVersion.ToHattoriString(),
            _appConfiguration.ApplicationVersion.ToHattoriString(),
            _appConfiguration.ApplicationType,
            data.SerialNumber,
            _appConfiguration.ApplicationMarketInfo,
            data.SoftwareRevisionString);
    }

    /// <summary>
    /// Only Major is kept, so 3.2.1 becomes 3. A null version throws NullReferenceException.
    /// </summary>
    private static int GetVersionInt(Version version) => version.Major;
    
    /// <summary>
    /// Null or empty input yields an empty string rather than "[]". Dots are swapped one for one
    /// with no trimming, so "2.5.10.1234" becomes "[2,5,10,1234]".
    /// </summary>
    private static string FormatHattoriVersionString(string version)
    {
        if (string.IsNullOrEmpty(version))
            return string.Empty;
        //"1.0.0"
        var tempString = version.Replace('.', ','); //"1,0,0"
        var hattoriVersionString = "[" + tempString + "]";
        return hattoriVersionString; //"[1,0,0]"
    }
}
