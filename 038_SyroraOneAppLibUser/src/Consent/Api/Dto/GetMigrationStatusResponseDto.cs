/*
 * Migration status reply; a null status makes the wrapper report Error.
 */
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.User.Consent.Api.Dto;

public sealed class GetMigrationStatusResponseDto
{
    [JsonPropertyName("status")]
    public string? Status { get; set; }
}
