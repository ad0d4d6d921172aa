/*
 * Data-contract base response with a status, a description and raw data bytes; Data has no
 * initializer, so it is null until set.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumService
{
    [DataContract]
    public class MediumResponse
    {
        [DataMember]
        public MediumResponseStatus Status { get; set; }

        [DataMember]
        public string StatusDescription { get; set; }

        [DataMember]
        public byte[] Data { get; set; }
    }
}
