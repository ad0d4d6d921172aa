/*
 * Describes how to download the Wfu capability. The constructor reads the name and version once
 * from app configuration and keeps the default request factory.
 */
using System;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;

namespace Syrora.OneApp.Lib.Networking.CCS.Configuration.Providers;

internal sealed class WfuCapabilityConfigurationProvider : ICapabilityConfigurationProvider<Contracts.CCS.Model.WfuCapabilityDto>
{
    public WfuCapabilityConfigurationProvider(IAppConfiguration appConfiguration, IDefaultRequestFactory defaultRequestFactory)
    {
        Name = appConfiguration.WfuCapabilityName;
        Version = appConfiguration.WfuCapabilityVersion;
        RequestFactory = defaultRequestFactory;
    }

    public string Name { get; }

    public Version Version { get; }

    public TimeSpan CacheTimeToLive => TimeSpan.FromHours(24);

    /// <summary>
    /// Unlike the other three providers shown, this one also defines a refresh interval, 8 hours
    /// within its 24-hour lifetime.
    /// </summary>
    public TimeSpan CacheTimeToRefresh => TimeSpan.FromHours(8);

    public ICcsRequestFactory RequestFactory { get; }
}
