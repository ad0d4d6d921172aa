using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService
{
    [DataContract]
    public enum ProgramSlot
    {
        /// <summary>
        /// ActualSlot (0) is the current slot; P1 to P8 are 1 to 8, so a slot number equals its
        /// enum value.
        /// </summary>
        [EnumMember]
        ActualSlot = 0,
        [EnumMember]
        P1,
        [EnumMember]
        P2,
        [EnumMember]
        P3,
        [EnumMember]
        P4,
        [EnumMember]
        P5,
        [EnumMember]
        P6,
        [EnumMember]
        P7,
        [EnumMember]
        P8
    }
}
