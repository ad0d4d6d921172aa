/*
 * Lists the outcomes of a remote-assistance connect or sign-in. Success aliases None (0), and
 * UnknownError starts at 2, so no member has the value 1.
 */
namespace Galmeria.RemoteAssistance.CloudSessionInterface
{
    public enum RemoteAssistanceConnectError
    {
        None,
        Success = None,
        /// <summary>
        /// The following members count up from 2, ending with BlMissingPolicyError at 15.
        /// </summary>
        UnknownError = 2,
        UserCancelled,
        AuthFailed,
        AccessTokenMissing,
        HcpRoleNotAssigned,
        NoPermissionError,
        RemoteServerConnectionFailed,
        ServiceUnavailable,
        ServerError,
        BlObsoleteVersion,
        BlInvalidTokenError,
        BlMissingIdTokenError,
        BlMissingOrWrongScopesError,
        BlMissingPolicyError
    }
}
