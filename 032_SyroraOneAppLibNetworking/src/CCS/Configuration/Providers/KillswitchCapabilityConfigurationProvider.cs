/*
 * Configures the killswitch capability with the default request factory and a name and version
 * read from app configuration at construction. Its time-to-live is TimeSpan.MaxValue.
 */
using System;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.Networking.CCS.Configuration.Providers;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

namespace Syrora.OneApp.Lib.Networking.CCS.Configuration.Providers;

internal sealed class KillswitchCapabilityConfigurationProvider : ICapabilityConfigurationProvider<KillswitchCapabilityDto>
{
    public KillswitchCapabilityConfigurationProvider(
        IAppConfiguration appConfiguration,
        IDefaultRequestFactory defaultRequestFactory)
    {
        RequestFactory = defaultRequestFactory;
        Name = appConfiguration.KillswitchCapabilityName;
        Version = appConfiguration.KillswitchCapabilityVersion;
    }

    public string Name { get; }

    public Version Version { get; }

    public TimeSpan CacheTimeToLive { get; } = TimeSpan.MaxValue;

    /// <summary>
    /// This implements the interface member in place of its 16-hour default, so reads through the
    /// interface give 4 hours for this capability.
    /// </summary>
    public TimeSpan CacheTimeToRefresh { get; } = TimeSpan.FromHours(4);

    public ICcsRequestFactory RequestFactory { get; }
}
