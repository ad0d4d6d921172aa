using Syrora.OneApp.Lib.User.Contracts.Authentication;

namespace Syrora.OneApp.Lib.User.Authentication.OneCustomer;

/// <summary>
/// Unlike the identity provider, these calls return an AccountFlowResult and may throw instead of
/// wrapping failures.
/// </summary>
internal interface IOneCustomerServiceProvider
{
    /// <summary>
    /// Sends a user invitation email and creates an account pending email confirmation
    /// </summary>
    /// <param name="userEmail"></param>
    /// <param name="countryCode"></param>
    /// <returns>When status or throws an exception</returns>
    Task<AccountFlowResult> SendUserInvitationAsync(string userEmail, string countryCode);

    /// <summary>
    /// Sends a password reset email
    /// </summary>
    /// <param name="userEmail"></param>
    /// <returns>When status reached or throw an exception</returns>
    Task<AccountFlowResult> SendUserPasswordResetAsync(string userEmail, object? parameters = null, string? requestId = null, string? state = null);

    /// <summary>
    /// Deletes the current users account from One Customer
    /// </summary>
    /// <returns>When status reached or throw an exception</returns>
    Task<AccountFlowResult> DeleteAccountAsync();
}
