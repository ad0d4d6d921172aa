/*
 * Response body of the customer service calls, holding a nullable error code and a message under
 * the same JSON keys that OneCustomerErrorParser reads.
 */
using Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api.Error;
using System.Text.Json.Serialization;

namespace Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api;

internal sealed class OneCustomerDto(OneCustomerErrorCode? errorCode = null, string error = null)
{
    [JsonPropertyName("code")]
    public OneCustomerErrorCode? ErrorCode { get; } = errorCode;

    [JsonPropertyName("error")]
    public string Error { get; } = error;
}
