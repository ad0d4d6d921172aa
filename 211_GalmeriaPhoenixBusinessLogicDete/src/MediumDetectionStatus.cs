/*
 * Detection state that is stored as XML in a session's CommunicationMediumDetectionData.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    [DataContract]
    public class MediumDetectionStatus
    {
        [DataMember]
        public DetectionStatus DetectionStatus { get; set; }
    }
}
