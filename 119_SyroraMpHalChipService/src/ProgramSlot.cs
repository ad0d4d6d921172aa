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
        P8,
        /// <summary>
        /// The base program slot (slot number 0); P1..P7 are slots 1..7.
        /// </summary>
        [EnumMember]
        P0 = 9,
        Base = P0,
        Slot1 = P1,
        Slot2 = P2,
        Slot3 = P3,
        Slot4 = P4,
        Slot5 = P5,
        Slot6 = P6,
        Slot7 = P7,
        /// <summary>
        /// No slot named: the slot in use.
        /// </summary>
        None = ActualSlot,
        Default = ActualSlot,
        Initial = ActualSlot,
    }
}
