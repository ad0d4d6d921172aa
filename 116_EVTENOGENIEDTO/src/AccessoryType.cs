/*
 * Serializable accessory kinds numbered from 1: Phone through RemoteControl count up implicitly to
 * 5, and the later names take explicit values 6 to 10.
 */
using System.Runtime.Serialization;

namespace EVTENO.GENIE.DTO
{
    [DataContract]
    public enum AccessoryType
    {
        [EnumMember]
        Phone = 1,

        [EnumMember]
        TVAdapterEduMic,

        [EnumMember]
        ConnectClip,

        [EnumMember]
        AutoPhone,

        [EnumMember]
        RemoteControl,
        // Names callers use
        Mobile = 6,
        Tablet = 7,
        TeleCoil = 8,
        Tv = 9,
        Other = 10,
    }
}
