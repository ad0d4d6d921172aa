/*
 * Converts a bonding list from the hardware layer's utility type into the business-logic Utility
 * type.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

internal static class BondingListExtensions
{
    /// <summary>
    /// Copies the address, bonding index and device type lists across under the same member names,
    /// with no filtering or reordering.
    /// </summary>
    internal static global::Galmeria.Phoenix.BusinessLogic.Utility.BondingList ToPhoenixType(this global::Syrora.MpHal.UtilityManager.BondingList bondingList)
    {
        return new global::Galmeria.Phoenix.BusinessLogic.Utility.BondingList
                   {
                       AddressList = bondingList.AddressList,
                       BondingIndexList = bondingList.BondingIndexList,
                       DeviceTypeList = bondingList.DeviceTypeList,
                   };
    }
}
