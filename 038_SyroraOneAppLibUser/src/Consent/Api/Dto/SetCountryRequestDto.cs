/*
 * Body for setting the user's country, sent as camel-case countryCode.
 */
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.User.Consent.Api.Dto;

public sealed class SetCountryRequestDto
{
    [JsonPropertyName("countryCode")]
    public string? CountryCode { get; set; }
}
