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
        [EnumMember] Remove = 1,

        /// <summary>
        /// Leaves the bonding as it is.
        /// </summary>
        [EnumMember] None = 2,

        /// <summary>
        ///     Write the update (e.g. the HUP timer) to the instrument's memory only.
        /// </summary>
        [EnumMember] Memory = 3,

        /// <summary>
        ///     Turn bonding off on the instrument.
        /// </summary>
        [EnumMember] BondingDisabled = 4,

        Bond = Create,

        UnBond = Remove,
        Disabled = BondingDisabled,
    }
}
