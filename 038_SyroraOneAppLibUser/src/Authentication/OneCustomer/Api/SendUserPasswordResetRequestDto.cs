/*
 * Immutable JSON body for the password reset request, filled from the reset-password parameters,
 * the locale and the values the caller passes through.
 */
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api;

internal sealed class SendUserPasswordResetRequestDto(string email = null, string tenant = null, string redirectUrl = null, string clientId = null, string cultureCode = null, string state = null, object parameters = null, string requestId = null)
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

    [JsonPropertyName("state")]
    public string State { get; } = state;

    /// <summary>
    /// Typed as object, so System.Text.Json serializes it by its runtime type and any shape the
    /// caller passes is sent as is.
    /// </summary>
    [JsonPropertyName("parameters")]
    public object Parameters { get; } = parameters;

    [JsonPropertyName("requestId")]
    public string RequestId { get; } = requestId;
}
