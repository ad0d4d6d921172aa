/*
 * Ear side, Left = 1 and Right = 2; the value 0 names no side.
 */
using System.Runtime.Serialization;

namespace EVTENO.GENIE.DTO
{
    [DataContract]
    public enum Side
    {
        [EnumMember]
        Left = 1,

        [EnumMember]
        Right
    }
}
