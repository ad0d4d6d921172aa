/*
 * Binds the repetitive_disconnects JSON object to a map from string keys to integer values.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Configuration;

public sealed class ConnectionTroubleshootingDto
{
    [JsonPropertyName("repetitive_disconnects")]
    public Dictionary<string, int> DisconnectParametersDictionary { get; set; }
}
