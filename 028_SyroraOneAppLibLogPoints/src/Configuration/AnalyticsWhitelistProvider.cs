using Syrora.OneApp.Lib.Networking.Contracts.CCS;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;
using Syrora.OneApp.Lib.Networking.Contracts.CCS.Result;

namespace Syrora.OneApp.Lib.LogPoints.Configuration;

/// <summary>
/// The events the analytics engine records, as the cloud's event data catalog lists them
/// ("additional_whitelist": name and version). Without a catalog the list is empty, which the
/// engine reads as "record every event".
/// </summary>
internal sealed class AnalyticsWhitelistProvider : IAnalyticsWhitelistProvider
{
    private readonly ICapabilityClient<EventDataCatalogDto> _eventDataCatalogClient;

    public AnalyticsWhitelistProvider(ICapabilityClient<EventDataCatalogDto> eventDataCatalogClient)
    {
        _eventDataCatalogClient = eventDataCatalogClient;
    }

    public async Task<IEnumerable<(string, Version)>> GetAnalyticsWhitelist()
    {
        var result = await _eventDataCatalogClient.GetCapabilityData();
        if (result is not CapabilityRetrieved<EventDataCatalogDto> { CapabilityDto.AdditionalWhitelist: { } entries })
        {
            return Array.Empty<(string, Version)>();
        }

        return entries
            .Where(entry => !string.IsNullOrEmpty(entry.Name) && Version.TryParse(entry.Version, out _))
            .Select(entry => (entry.Name, Version.Parse(entry.Version)))
            .ToList();
    }
}
