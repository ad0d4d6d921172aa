/*
 * Link is marked required, so deserialization throws when the link field is absent; Label may be
 * missing.
 */
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

public sealed class VideoInstructionsDto
{
    [JsonPropertyName("link")]
    public required string Link { get; set; }

    [JsonPropertyName("label")]
    public string Label { get; set;}
}
