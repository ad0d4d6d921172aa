/*
 * Set-country reply; the statusKey GUID becomes the migration ID.
 */
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.User.Consent.Api.Dto;

public sealed class SetUserCountryResponseDto
{
    [JsonPropertyName("statusKey")]
    public Guid MigrationId { get; set; }
}
