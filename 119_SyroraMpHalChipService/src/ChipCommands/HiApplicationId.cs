/*
 * Primary 0 and Maintenance 1 are EnumMember; HA1 (2) and HA1Maintenance (3) are not.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    [DataContract]
    public enum HiApplicationId
    {
        [EnumMember]
        Primary,
        [EnumMember]
        Maintenance,
        HA1,
        HA1Maintenance,
    }
}
