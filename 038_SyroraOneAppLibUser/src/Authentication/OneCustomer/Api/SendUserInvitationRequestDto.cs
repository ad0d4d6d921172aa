/*
 * Immutable JSON body for the user invitation request, with every field optional and null by
 * default. OneCustomerServiceProvider fills it from the sign-up parameters, the current locale and
 * the caller's email and country.
 */
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api;

internal sealed class SendUserInvitationRequestDto(string email = null, string tenant = null, string redirectUrl = null, string clientId = null, string cultureCode = null, string state = null, string requestId = null, string flowVersion = null, string countryCode = null)
{
    [JsonPropertyName("email")]
    public string Email { get; } = email;

    [JsonPropertyName("tenant")]
    public string Tenant { get; } = tenant;

    [JsonPropertyName("redirectUrl")]
    public string RedirectUrl { get; } = redirectUrl;

    [JsonPropertyName("clientId")]
    public string ClientId { get; } = clientId;

    [JsonPropertyName("cultureCode")]
    public string CultureCode { get; } = cultureCode;

    /// <summary>
    /// OneCustomerServiceProvider always passes null here.
    /// </summary>
    [JsonPropertyName("state")]
    public string State { get; } = state;

    /// <summary>
    /// Set to a new GUID on each invitation call.
    /// </summary>
    [JsonPropertyName("requestId")]
    public string RequestId { get; } = requestId;

    [JsonPropertyName("flowVersion")]
    public string FlowVersion { get; } = flowVersion;

    [JsonPropertyName("countryCode")]
    public string CountryCode { get; } = countryCode;
}
