/*
 * Builds the analytics configuration from app settings, device info, the cache directory and an
 * event whitelist loaded lazily. The constructor stores its dependencies and wraps the whitelist
 * provider in an AsyncLazy. CreateConfiguration reads the current values on each call and awaits
 * that lazy whitelist. A local feature toggle then decides whether it returns the plain
 * configuration or a CustomAnalyticsConfiguration copy of it.
 */
using Syrora.OneApp.Lib.Configuration.Contracts;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.Synchronization;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts;
using Galmeria.DataDriven.Analytics.Config;

namespace Syrora.OneApp.Lib.LogPoints.Configuration;

internal sealed class AnalyticsConfigurationProvider : IAnalyticsConfigurationProvider
{
    private const string CacheSubdirectory = "Analytics";
    private const int MaxFileSizeInMiB = 30;
    private const bool EnableCompression = true;
    private readonly IDeviceInfo _deviceInfo;
    private readonly IAppDirectorySource _appDirectorySource;
    private readonly IAppConfiguration _appConfiguration;
    private readonly IAnalyticsConfiguration _analyticsConfiguration;
    private readonly ILocalFeatureToggles _featureToggles;
    /// <summary>
    /// Holds the whitelist as event name and version pairs. The provider call sits inside the
    /// lambda, so it runs through the lazy and not directly in the constructor body.
    /// </summary>
    private readonly AsyncLazy<IEnumerable<(string eventName, Version eventVersion)>> _eventWhitelist;

    public AnalyticsConfigurationProvider(
        IDeviceInfo deviceInfo,
        IAppDirectorySource appDirectorySource,
        IAppConfiguration appConfiguration,
        IAnalyticsConfiguration analyticsConfiguration,
        IAnalyticsWhitelistProvider analyticsWhitelistProvider,
        ILocalFeatureToggles featureToggles)
    {
        _deviceInfo = deviceInfo;
        _appDirectorySource = appDirectorySource;
        _appConfiguration = appConfiguration;
        _analyticsConfiguration = analyticsConfiguration;
        _featureToggles = featureToggles;
        _eventWhitelist = new(() => analyticsWhitelistProvider.GetAnalyticsWhitelist());
        _eventWhitelist.Init();
    }

    public async Task<AnalyticsConfiguration> CreateConfiguration()
    {
        var applicationInstallationIds = (_appConfiguration.AnonymousApplicationInstallationId, _appConfiguration.PersonalApplicationInstallationId);
        var appType = _appConfiguration.ApplicationType;
        var appVersion = _appConfiguration.ApplicationVersion.ToString();
        // Whatever GetPlatform returns is turned into its string form and upper-cased with the
        // invariant culture. For example, a value printing as "Android" becomes "ANDROID" whatever
        // the device locale is.
        var platform = _deviceInfo.GetPlatform().ToString().ToUpperInvariant();
        var brand = _appConfiguration.ApplicationBrand + _analyticsConfiguration.GodzillaBrandSuffix;
        var market = _appConfiguration.ApplicationMarketInfo;
        // Files go under an Analytics subfolder of the app cache directory. The 30 MiB size cap
        // and the compression flag are fixed constants, not settings.
        var directory = Path.Combine(_appDirectorySource.AppCacheDirectory, CacheSubdirectory);
        var config = new AnalyticsConfiguration(
            applicationInstallationIds,
            appType,
            appVersion,
            platform,
            brand,
            market,
            directory,
            MaxFileSizeInMiB,
            EnableCompression,
            await _eventWhitelist);

        // The field values are the same in both branches. The toggle only decides whether the
        // returned object's runtime type is CustomAnalyticsConfiguration.
        return _featureToggles.CreatePersistentMachineId
            ? CustomAnalyticsConfiguration.FromBaseAnalyticsConfiguration(config)
            : config;
    }
}
