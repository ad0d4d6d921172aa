/*
 * Configures the data-location capability with the name and version taken from app configuration
 * at construction. It uses the data-location request factory, whose region-less language and empty
 * country differ from the default factory. Time-to-live is TimeSpan.MaxValue; the refresh interval
 * and default value come from the interface.
 */
using System;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.Networking.CCS.Configuration.Providers;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

namespace Syrora.OneApp.Lib.Networking.CCS.Configuration.Providers;

internal sealed class
    DataLocationCapabilityConfigurationProvider : ICapabilityConfigurationProvider<
        DataLocationCapabilityDto>
{
    public DataLocationCapabilityConfigurationProvider(
        IAppConfiguration appConfiguration,
        IDataLocationRequestFactory dataLocationRequestFactory)
    {
        Name = appConfiguration.DataLocationCapabilityName;
        Version = appConfiguration.DataLocationCapabilityVersion;
        RequestFactory = dataLocationRequestFactory;
    }

    public string Name { get; }

    public Version Version { get; }

    public TimeSpan CacheTimeToLive { get; } = TimeSpan.MaxValue;

    public ICcsRequestFactory RequestFactory { get; }
}
