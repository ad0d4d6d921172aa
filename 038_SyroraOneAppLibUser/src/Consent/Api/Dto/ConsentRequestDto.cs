/*
 * Request body for consent operations: the consent ID goes out under the JSON name ConsentType,
 * and the personal fields go out under Users-prefixed names. Every field except the ID is omitted
 * when null, so a withdraw or reject body holds only ConsentType. Version is written through
 * VersionConverter.
 */
using System.Text.Json.Serialization;
using Syrora.OneApp.Lib.User.Consent.Api.Converters;

namespace Syrora.OneApp.Lib.User.Consent.Api.Dto;

public sealed class ConsentRequestDto
{
    [JsonPropertyName("ConsentType")]
    public Guid ConsentId { get; set; }

    [JsonConverter(typeof(VersionConverter))]
    [JsonPropertyName("Version")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public Version? Version { get; set; }

    [JsonPropertyName("UsersFirstName")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? FirstName { get; set; }

    [JsonPropertyName("UsersLastName")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? LastName { get; set; }

    [JsonPropertyName("UsersLanguageCode")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? LanguageCode { get; set; }

    [JsonPropertyName("UsersCountryCode")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? CountryCode { get; set; }

    [JsonPropertyName("UsersBrand")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Brand { get; set; }
}
