/*
 * Declares the contract for turning a session key into an anonymized string.
 */
namespace GALMERIA.RemoteAssistance.SessionKeyAnonymization
{
    public interface ISessionKeyAnonymizer
    {
        string Anonymize(string sessionKey);
    }
}
