/*
 * Describes how to download the app capability. The name and version come from app configuration,
 * requests use the default request factory, and the cache lifetime is set to TimeSpan.MaxValue.
 */
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;

namespace Syrora.OneApp.Lib.Networking.CCS.Configuration.Providers;

internal sealed class OneAppCapabilityConfigurationProvider(IAppConfiguration appConfiguration, IDefaultRequestFactory defaultRequestFactory) : ICapabilityConfigurationProvider<Contracts.CCS.Model.OneAppCapabilityDto>
{
    public string Name { get; } = appConfiguration.AppCapabilityName;

    public Version Version { get; } = appConfiguration.AppCapabilityVersion;

    public TimeSpan CacheTimeToLive => TimeSpan.MaxValue;
    public ICcsRequestFactory RequestFactory { get; } = defaultRequestFactory;
}
