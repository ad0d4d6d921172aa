/*
 * Reply to a MessageRequest on a remote assistance channel, carrying the same two strings: payload
 * type and payload.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes
{
    [DataContract]
    public class MessageResponse
    {
        /// <summary>
        /// Empty message response. Can be used to return no response.
        /// </summary>
        public static readonly MessageResponse Empty = new(payloadType: null, payload: null);

        /// <summary>
        /// Empty is one shared instance built through this constructor with both values null, so
        /// its setters should not be used.
        /// </summary>
        public MessageResponse(string payloadType, string payload)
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
