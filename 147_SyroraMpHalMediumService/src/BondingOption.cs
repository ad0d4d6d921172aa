using System.Runtime.Serialization;

namespace Syrora.MpHal.MediumService
{
    /// <summary>
    ///     Bonding option
    /// </summary>
    [DataContract]
    public enum BondingOption
    {
        /// <summary>
        ///     Create bonding to gap device
        /// </summary>
        [EnumMember] Create = 0,

        /// <summary>
        ///     Remove bonding from gap device
        /// </summary>
        [EnumMember] Remove = 1
    }
}
