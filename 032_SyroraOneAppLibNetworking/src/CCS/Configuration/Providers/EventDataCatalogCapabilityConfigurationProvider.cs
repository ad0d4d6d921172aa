/*
 * Configures the event data catalog capability from analytics configuration rather than app
 * configuration. Name and version are expression-bodied, so each read goes back to the analytics
 * configuration instead of using a copy taken at construction. CacheTimeToLive is TimeSpan.Zero,
 * unlike the MaxValue of the other providers here. DefaultValue is stated explicitly as null.
 */
using System;
using Syrora.OneApp.Lib.Configuration.Contracts;
using Syrora.OneApp.Lib.Networking.CCS.Configuration.Providers;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

namespace Syrora.OneApp.Lib.Networking.CCS.Configuration.Providers;

internal sealed class
    EventDataCatalogCapabilityConfigurationProvider : ICapabilityConfigurationProvider<
        EventDataCatalogDto>
{
    private readonly IAnalyticsConfiguration _analyticsConfiguration;

    public
        EventDataCatalogCapabilityConfigurationProvider(
            IAnalyticsConfiguration analyticsConfiguration,
            IDefaultRequestFactory defaultRequestFactory)
    {
        _analyticsConfiguration = analyticsConfiguration;

        RequestFactory = defaultRequestFactory;
    }

    public string Name => _analyticsConfiguration.EventDataCatalogCapabilityName;

    public Version Version => _analyticsConfiguration.EventDataCatalogCapabilityVersion;

    public TimeSpan CacheTimeToLive => TimeSpan.Zero;

    public EventDataCatalogDto? DefaultValue => default;
    
    public ICcsRequestFactory RequestFactory { get; }
}
