namespace Galmeria.RemoteAssistance.CloudSessionInterface
{
    /// <summary>
    /// Outcome of a sign-in or connect: the user before and after, and the error (None on success)
    /// with its additional text.
    /// </summary>
    public class RemoteAssistanceConnectInfo
    {
        public RemoteAssistanceConnectInfo(string oldEmail, string email, string userName, RemoteAssistanceConnectError error, string additionalDataError)
        {
            OldEmail = oldEmail;
            Email = email;
            UserName = userName;
            Error = error;
            AdditionalDataError = additionalDataError;
        }

        public string OldEmail { get; }

        public string Email { get; }

        public string UserName { get; }

        public RemoteAssistanceConnectError Error { get; }

        public string AdditionalDataError { get; }
    }
}
