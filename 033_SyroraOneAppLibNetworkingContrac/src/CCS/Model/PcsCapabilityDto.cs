/*
 * Binds base_url and client_secret from the capability JSON as plain strings.
 */
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

public sealed class PcsCapabilityDto
{
    [JsonPropertyName("base_url")] public string BaseUrl { get; set; }

    [JsonPropertyName("client_secret")] public string ClientSecret { get; set; }
}
