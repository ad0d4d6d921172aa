/*
 * Reply to a consent read: the server's LastAction field becomes Status through
 * ConsentStatusConverter, and Version is read through VersionConverter. A null Version makes
 * IsGrantedAsync return Status as it stands instead of comparing major versions.
 */
using System.Text.Json.Serialization;
using Syrora.OneApp.Lib.User.Consent.Api.Converters;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.User.Consent.Api.Dto;

public sealed class ReadConsentResponseDto
{
    [JsonPropertyName("ConsentType")]
    public Guid ConsentId { get; set; }

    [JsonConverter(typeof(ConsentStatusConverter))]
    [JsonPropertyName("LastAction")]
    public ConsentStatus Status { get; set; }

    [JsonConverter(typeof(VersionConverter))]
    [JsonPropertyName("Version")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public Version? Version { get; set; }

    [JsonPropertyName("Date")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public DateTime? Date { get; set; }
}
