/*
 * Refit generates the HTTP client from this interface: it posts invitation and password reset
 * bodies and sends a DELETE to remove an account.
 */
using System.Net.Http.Headers;
using Refit;

namespace Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api;

internal interface IOneCustomerServiceApi
{
    [Post("/invitation")]
    Task<OneCustomerDto> SendUserInvitation([Body] SendUserInvitationRequestDto sendUserInvitationRequestParams);

    [Post("/passwordreset")]
    Task<OneCustomerDto> SendUserResetPassword([Body] SendUserPasswordResetRequestDto sendUserInvitationRequestParams);

    /// <summary>
    /// The oid argument fills the {oid} route segment, and the caller supplies the Authorization
    /// header, which the other two calls do not send.
    /// </summary>
    [Delete("/DeleteAccount/{oid}")]
    Task DeleteAccountAsync([AliasAs("oid")] string oid, [Header("Authorization")] AuthenticationHeaderValue authenticationHeaderValue);
}
