/*
 * Gathers each value needed for a notification request from its source. App brand, version and id
 * come from the app configuration, the watch state from the watch session manager, and country and
 * language from the localization services. Platform, OS and device data come from the device info,
 * and all hearing-instrument values are passed through to the HI parameter provider. Each getter
 * reads its source when called, so values reflect the moment the request is built.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Watch;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Caching;
using Syrora.OneApp.Lib.UI.Translations.Contracts;

namespace Syrora.OneApp.Module.InAppNotifications.Core.InAppCommunicationApi.ParamProviders;

/// <inheritdoc />
public class ParamProviderFacade : IParamProvidersFacade
{
    private readonly IAppConfiguration _appConfig;
    private readonly IAppleWatchSessionManager _appleWatchSessionManager;
    private readonly ILocalizer _localizer;
    private readonly IUserLocalizationParameterProvider _userLocalizationParameterProvider;
    private readonly IHiParamsProvider _hiParamsProvider;
    private readonly IDeviceInfo _deviceInfo;

    /// <summary>
    /// Initializes a new instance of the <see cref="ParamProviderFacade"/> class.
    /// </summary>
    /// <param name="appConfig">App configuration.</param>
    /// <param name="localizer">Application Localizer.</param>
    /// <param name="userLocalizationParameterProvider">Localization parameter provider.</param>
    /// <param name="hiParamsProvider">HI parameter provider.</param>
    public ParamProviderFacade(
        IAppConfiguration appConfig,
        IAppleWatchSessionManager appleWatchSessionManager,
        ILocalizer localizer,
        IUserLocalizationParameterProvider userLocalizationParameterProvider,
        IHiParamsProvider hiParamsProvider,
        IDeviceInfo deviceInfo)
    {
        _appConfig = appConfig;
        _appleWatchSessionManager = appleWatchSessionManager;
        _localizer = localizer;
        _userLocalizationParameterProvider = userLocalizationParameterProvider;
        _hiParamsProvider = hiParamsProvider;
        _deviceInfo = deviceInfo;
    }

    /// <inheritdoc />
    public string GetAppBrand()
    {
        return _appConfig.ApplicationBrand;
    }

    /// <inheritdoc />
    public string GetAppVersion()
    {
        // The version object is sent as its string form.
        return _appConfig.ApplicationVersion.ToString();
    }

    public Task<bool> GetHasAppleWatchAsync()
    {
        // The watch check is asynchronous, so callers must await it before the request can be
        // filled in.
        return _appleWatchSessionManager.HasAppleWatchConnectedAsync();
    }

    /// <inheritdoc />
    public Task<string> GetUserCountryAsync()
    {
        // The country is a synchronous value wrapped in a completed task to fit the asynchronous
        // signature.
        return Task.FromResult(_userLocalizationParameterProvider.UserCountry);
    }

    /// <inheritdoc />
    public string GetUserLanguage()
    {
        // Only the language part of the locale is sent, without the region.
        return _localizer.LocaleLanguageCode.NoRegion;
    }

    /// <inheritdoc />
    public string GetRunningPlatform()
    {
        // The platform value is converted to its platform name string before sending.
        return _deviceInfo.GetPlatform().ToPlatformName();
    }

    public string GetOsVersion()
    {
        // The OS version object is sent as its string form.
        return _deviceInfo.OsVersion.ToString();
    }

    /// <inheritdoc />
    public string GetDeviceModel()
    {
        return _deviceInfo.DeviceModel;
    }

    /// <inheritdoc />
    public string GetDeviceManufacturer()
    {
        return _deviceInfo.DeviceManufacturer;
    }

    /// <inheritdoc />
    public bool GetIsHfEnabled()
    {
        // Each hearing-instrument getter below delegates unchanged to the HI provider, including
        // its "Not Paired" and "Not Connected" status strings.
        return _hiParamsProvider.GetIsHfEnabled();
    }

    /// <inheritdoc />
    public bool GetIsIftttEnabled()
    {
        return _hiParamsProvider.GetIsIftttEnabled();
    }

    /// <inheritdoc />
    public string GetHearingInstrumentModel()
    {
        return _hiParamsProvider.GetHearingInstrumentModel();
    }

    /// <inheritdoc />
    public string GetHearingInstrumentFirmware()
    {
        return _hiParamsProvider.GetHearingInstrumentFirmware();
    }

    /// <inheritdoc />
    public string GetHearingInstrumentSoftware()
    {
        return _hiParamsProvider.GetHearingInstrumentSoftware();
    }

    /// <inheritdoc />
    public string GetHearingInstrumentMarketingStyle()
    {
        return _hiParamsProvider.GetHearingInstrumentMarketingStyle();
    }

    /// <inheritdoc />
    public bool GetIsMyClinicEnabled()
    {
        return _hiParamsProvider.GetIsMyClinicEnabled();
    }

    public Task<ProgramParams> GetProgramParamsAsync()
    {
        // Returns false with -1 counts when no instrument is connected, and these pass straight
        // through.
        return _hiParamsProvider.GetProgramParamsAsync();
    }

    public string GetApplicationId()
    {
        // The application type from the configuration is what fills the request's applicationId.
        return _appConfig.ApplicationType;
    }
}
