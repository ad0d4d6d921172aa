/*
 * Configures the in-app notifications capability using the default request factory and a name and
 * version read from app configuration once, at construction. Its time-to-live is
 * TimeSpan.MaxValue. The 16-hour refresh interval and null default value come from the interface's
 * default members.
 */
using System;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.Networking.CCS.Configuration.Providers;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

namespace Syrora.OneApp.Lib.Networking.CCS.Configuration.Providers;

internal sealed class InAppNotificationsCapabilityConfigurationProvider : ICapabilityConfigurationProvider<InAppNotificationsCapabilityDto>
{
    public InAppNotificationsCapabilityConfigurationProvider(
        IAppConfiguration appConfiguration,
        IDefaultRequestFactory defaultRequestFactory)
    {
        RequestFactory = defaultRequestFactory;
        Name = appConfiguration.InAppNotificationsCapabilityName;
        Version = appConfiguration.InAppNotificationsCapabilityVersion;
    }

    public string Name { get; }

    public Version Version { get; }

    public TimeSpan CacheTimeToLive { get; } = TimeSpan.MaxValue;

    public ICcsRequestFactory RequestFactory { get; }
}
