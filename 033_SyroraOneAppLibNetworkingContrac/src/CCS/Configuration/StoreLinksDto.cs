/*
 * Binds store_link to a dictionary keyed by unsigned integers, which System.Text.Json parses from
 * the JSON property-name strings.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Configuration;

public sealed class StoreLinksDto
{
    [JsonPropertyName("store_link")]
    public Dictionary<uint, string> StoreLinks { get; set; }
}
