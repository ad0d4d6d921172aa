/*
 * Describes how to download the Pcs capability. The constructor reads the name and version once
 * from app configuration and keeps the default request factory. The cache lifetime is
 * TimeSpan.MaxValue, the largest span the type can hold.
 */
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;

namespace Syrora.OneApp.Lib.Networking.CCS.Configuration.Providers;

internal sealed class PcsCapabilityConfigurationProvider : ICapabilityConfigurationProvider<Contracts.CCS.Model.PcsCapabilityDto>
{
    public PcsCapabilityConfigurationProvider(IAppConfiguration appConfiguration, IDefaultRequestFactory defaultRequestFactory)
    {
        Name = appConfiguration.PcsCapabilityName;
        Version = appConfiguration.PcsCapabilityVersion;
        RequestFactory = defaultRequestFactory;
    }

    public string Name { get; }

    public Version Version { get; }

    public TimeSpan CacheTimeToLive => TimeSpan.MaxValue;

    public ICcsRequestFactory RequestFactory { get; }
}
