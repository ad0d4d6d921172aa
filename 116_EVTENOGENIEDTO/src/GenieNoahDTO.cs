/*
 * Top-level payload bundling one patient, their hearing instruments, accessories and session
 * information. Every member is IsRequired, so deserialization fails if any of the four elements is
 * missing.
 */
using System.Runtime.Serialization;

namespace EVTENO.GENIE.DTO
{
    [DataContract]
    public class GenieNoahDTO
    {
        [DataMember(IsRequired = true)]
        public Patient Patient { get; set; }

        [DataMember(IsRequired = true)]
        public HearingInstrument[] HearingInstruments { get; set; }

        [DataMember(IsRequired = true)]
        public Accessory[] Accessories { get; set; }

        [DataMember(IsRequired = true)]
        public NoahInformation NoahInformation { get; set; }
    }
}
