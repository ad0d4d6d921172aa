/*
 * Describes how to download the remote assistance capability. The constructor reads the name and
 * version once from app configuration and keeps the default request factory for building the
 * request body.
 */
using System;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;

namespace Syrora.OneApp.Lib.Networking.CCS.Configuration.Providers;

internal sealed class RemoteAssistanceCapabilityConfigurationProvider : ICapabilityConfigurationProvider<Contracts.CCS.Model.RemoteAssistanceCapabilityDto>
{
    public RemoteAssistanceCapabilityConfigurationProvider(IAppConfiguration appConfiguration, IDefaultRequestFactory defaultRequestFactory)
    {
        Name = appConfiguration.RemoteAssistanceCapabilityName;
        Version = appConfiguration.RemoteAssistanceCapabilityVersion;
        RequestFactory = defaultRequestFactory;
    }

    public string Name { get; }

    public Version Version { get; }

    /// <summary>
    /// Cached remote assistance data has a lifetime of 72 hours, that is, three days.
    /// </summary>
    public TimeSpan CacheTimeToLive => TimeSpan.FromHours(72);

    public ICcsRequestFactory RequestFactory { get; }
}
