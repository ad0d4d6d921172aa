/*
 * Binds the troubleshooting JSON section to five string-keyed maps of strings, one for each
 * connection between the TVA and a TV or HA that the JSON names give.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Configuration;

public sealed class TroubleshootingDto
{
    [JsonPropertyName("movie_pair_tva_to_tv_toslink")]
    public Dictionary<string, string> MoviePairTvaToTvToslinkDictionary { get; set; }

    /// <summary>
    /// The property name leaves out "Tv", but it still binds to movie_pair_tva_to_tv_rca.
    /// </summary>
    [JsonPropertyName("movie_pair_tva_to_tv_rca")]
    public Dictionary<string, string> MoviePairTvaToRcaDictionary { get; set; }

    [JsonPropertyName("movie_pair_tva_to_tv_scart")]
    public Dictionary<string, string> MoviePairTvaToTvScartDictionary { get; set; }

    [JsonPropertyName("movie_pair_tva_to_tv_minijack")]
    public Dictionary<string, string> MoviePairTvaToTvMinijackDictionary { get; set; }

    [JsonPropertyName("movie_pair_tva_to_ha")]
    public Dictionary<string, string> MoviePairTvaToHaDictionary { get; set; }
}
