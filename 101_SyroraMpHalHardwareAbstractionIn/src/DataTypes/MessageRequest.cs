/*
 * A message sent over a remote assistance channel: a payload string tagged with a type string,
 * both stored as given, null included.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes
{
    [DataContract]
    public class MessageRequest
    {
        public MessageRequest(string payloadType, string payload)
        {
            PayloadType = payloadType;
            Payload = payload;
        }

        [DataMember]
        public string PayloadType { get; set; }

        [DataMember]
        public string Payload { get; set; }
    }
}
