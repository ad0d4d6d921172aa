/*
 * Names the error conditions of the OneCustomer API, covering request validation, tenant
 * membership, invitation expiry and password reset state.
 */
namespace Syrora.OneApp.Lib.User.Authentication.OneCustomer.Api.Error
{
    /// <summary>
    /// Values are implicit, with BadRequest as 0, so reordering members changes their numbers.
    /// </summary>
    internal enum OneCustomerErrorCode
    {
        BadRequest,

        InvalidParameter,

        InvalidEmail,

        MissingParameter,

        ObjectNotFound,

        UnsupportedTenant,

        UserAlreadyInTenant,

        InvitationExpired,

        InvalidStatus,

        UserNotExistsInTenant,

        PasswordResetExpired,

        PasswordResetAlreadyConfirmed
    }
}
