/*
 * Serializable video-call credentials: a session id, API key and token, or, from WithError, only
 * the Error flag set, with those strings left null.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager {
  [DataContract]
  public class OpenTokVideoCallCredentials {
    /// <summary>
    /// DataContractSerializer runs no constructor, so a deserialized instance takes Error and the
    /// strings only from the payload.
    /// </summary>
    [DataMember]
    public bool Error { get; set; }

    [DataMember]
    public string SessionId { get; set; }

    [DataMember]
    public string ApiKey { get; set; }

    [DataMember]
    public string Token { get; set; }

    public OpenTokVideoCallCredentials(string sessionId, string apiKey, string token) {
      SessionId = sessionId;
      ApiKey = apiKey;
      Token = token;
    }

    private OpenTokVideoCallCredentials(bool error) {
      Error = error;
    }

    public static OpenTokVideoCallCredentials WithError() {
      return new OpenTokVideoCallCredentials(true);
    }
  }
}
