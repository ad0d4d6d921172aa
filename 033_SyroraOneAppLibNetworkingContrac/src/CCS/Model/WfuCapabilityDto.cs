/*
 * Nests an optional dfu object, which holds an optional endpoint string, so either level may be
 * null.
 */
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Model;

public sealed class WfuCapabilityDto
{
    [JsonPropertyName("dfu")]
    public DfuDto? Dfu { get; set; }
}

public sealed class DfuDto
{
    [JsonPropertyName("endpoint")]
    public string? Endpoint { get; set; }
}
