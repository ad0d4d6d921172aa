/*
 * Supplies the app-rating capability's name and version, read once from app configuration at
 * construction, paired with the default request factory. Cache time-to-live is TimeSpan.MaxValue.
 * The refresh interval and default value fall back to the interface defaults of 16 hours and null.
 */
using System;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.Networking.CCS.Configuration.Providers;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

namespace Syrora.OneApp.Lib.Networking.CCS.Configuration.Providers;

internal sealed class AppRatingCapabilityConfigurationProvider : ICapabilityConfigurationProvider<AppRatingCapabilityDto>
{
    public AppRatingCapabilityConfigurationProvider(
        IAppConfiguration appConfiguration,
        IDefaultRequestFactory defaultRequestFactory)
    {
        Name = appConfiguration.AppRatingCapabilityName;
        Version = appConfiguration.AppRatingCapabilityVersion;
        RequestFactory = defaultRequestFactory;
    }

    public string Name { get; }

    public Version Version { get; }

    public TimeSpan CacheTimeToLive { get; } = TimeSpan.MaxValue;

    public ICcsRequestFactory RequestFactory { get; }
}
