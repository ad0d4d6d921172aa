/*
 * Request body for restarting a video session, serialized without an XML namespace and holding
 * only an optional session id.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.VideoControl
{
    [DataContract(Namespace = "")]
    internal sealed class RestartVideoSessionRequest
    {
        [DataMember(Order = 0)]
        public string? SessionId { get; set; }
    }
}
