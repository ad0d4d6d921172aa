/*
 * Both URLs are nullable, so a response that lacks either field deserializes with that property
 * left null.
 */
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

public sealed class RemoteAssistanceCapabilityDto
{
    [JsonPropertyName("cloud_url")]
    public string? CloudUrl { get; set; }

    [JsonPropertyName("geodistribution_service_uri")]
    public string? GeodistributionServiceUri { get; set; }
}
