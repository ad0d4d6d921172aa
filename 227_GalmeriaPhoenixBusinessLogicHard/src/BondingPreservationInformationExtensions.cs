/*
 * Maps bonding preservation information both ways between the hardware layer's type and the
 * business-logic Utility type, copying the same five members each way. The utility manager adapter
 * uses ToPhoenixType on the result of a bonding list backup and ToHalType on the information
 * passed to a restore, so a backup can be restored by going through both methods.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

using global::Galmeria.Phoenix.BusinessLogic.Utility;
using BondingPreservationInformation = global::Galmeria.Phoenix.BusinessLogic.Utility.BondingPreservationInformation;

internal static class BondingPreservationInformationExtensions
{
    /// <summary>
    /// Copies Data, FormatVersion, HasData, IsSupported and ReadStatusOk unchanged and checks none
    /// of the flags, so a result with ReadStatusOk false still carries whatever Data it had.
    /// </summary>
    internal static BondingPreservationInformation ToPhoenixType(this global::Syrora.MpHal.UtilityManager.BondingPreservationInformation bondingPreservationInformation)
    {
        return new BondingPreservationInformation
                   {
                       Data = bondingPreservationInformation.Data,
                       FormatVersion = bondingPreservationInformation.FormatVersion,
                       HasData = bondingPreservationInformation.HasData,
                       IsSupported = bondingPreservationInformation.IsSupported,
                       ReadStatusOk = bondingPreservationInformation.ReadStatusOk,
                   };
    }

    /// <summary>
    /// Inverse of ToPhoenixType over the same five members; a member added to one method but not
    /// the other would be lost on a backup-then-restore round trip.
    /// </summary>
    internal static global::Syrora.MpHal.UtilityManager.BondingPreservationInformation ToHalType(this BondingPreservationInformation bondingPreservationInformation)
    {
        return new global::Syrora.MpHal.UtilityManager.BondingPreservationInformation
                   {
                       Data = bondingPreservationInformation.Data,
                       FormatVersion = bondingPreservationInformation.FormatVersion,
                       HasData = bondingPreservationInformation.HasData,
                       IsSupported = bondingPreservationInformation.IsSupported,
                       ReadStatusOk = bondingPreservationInformation.ReadStatusOk,
                   };
    }
}
