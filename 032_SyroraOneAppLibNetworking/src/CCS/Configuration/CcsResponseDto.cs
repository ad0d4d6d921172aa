/*
 * Envelope for CCS JSON responses: the "version" and "message" strings plus the "data" payload
 * deserialized as TResponse.
 */
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Networking.CCS.Configuration;

public sealed class CcsResponseDto<TResponse>
    where TResponse : class
{
    [JsonPropertyName("version")] public string Version { get; set; } = null!;

    [JsonPropertyName("message")] public string Message { get; set; } = null!;

    [JsonPropertyName("data")] public TResponse CapabilityData { get; set; } = null!;
}
