namespace Galmeria.RemoteAssistance.CloudSessionInterface
{
    public enum RemoteAssistanceConnectError
    {
        None,
        Success,
        UnknownError,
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
