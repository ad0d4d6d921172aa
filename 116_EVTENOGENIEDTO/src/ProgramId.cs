/*
 * Program slots P1 to P4 with values 1 to 4; no member is 0.
 */
using System.Runtime.Serialization;

namespace EVTENO.GENIE.DTO
{
    [DataContract]
    public enum ProgramId
    {
        [EnumMember]
        P1 = 1,

        [EnumMember]
        P2,

        [EnumMember]
        P3,

        [EnumMember]
        P4
    }
}
