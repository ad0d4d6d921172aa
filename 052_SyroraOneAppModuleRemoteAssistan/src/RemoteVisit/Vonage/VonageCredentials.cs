/*
 * Immutable holder for the session id, API key and user token; the constructor takes the session
 * id first, then the API key.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Vonage;

public class VonageCredentials
{
    public string ApiKey { get; }
    public string SessionId { get; }
    public string UserToken { get; }

    public VonageCredentials(string sessionId, string apiKey, string userToken)
    {
        ApiKey = apiKey;
        SessionId = sessionId;
        UserToken = userToken;
    }
}
