/*
 * Binds the external_links JSON section to two string-keyed maps of link strings, one for
 * instructions for use and one for the privacy notice.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.Networking.Contracts.CCS.Configuration;

public sealed class ExternalLinksDto
{
    [JsonPropertyName("instruction_for_use")]
    public Dictionary<string, string> InstructionForUse { get; set; }

    [JsonPropertyName("privacy_notice")]
    public Dictionary<string, string> PrivacyNotice { get; set; }
}
