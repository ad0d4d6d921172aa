/*
 * Body of the can-set-country reply; a missing flag deserializes as false.
 */
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.User.Consent.Api.Dto;

public sealed class CanSetUserCountryResponseDto
{
    [JsonPropertyName("canSetUserCountry")]
    public bool CanSetUserCountry { get; set; }
}
