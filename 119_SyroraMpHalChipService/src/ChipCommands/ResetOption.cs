/*
 * Reset kinds with Soft as 0 and so the default; Hard is 2, and values 4 to 7 lack EnumMember.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    [DataContract]
    public enum ResetOption
    {
        [EnumMember]
        Soft = 0,
        [EnumMember]
        SoftSilent = 1, // Deprecated
        [EnumMember]
        Hard = 2,
        [EnumMember]
        Reestablish = 3,
        BootOnError = 4,
        ResetPeripherals = 5,
        SoftReset = 6,
        NewConnection = 7,
    }
}
