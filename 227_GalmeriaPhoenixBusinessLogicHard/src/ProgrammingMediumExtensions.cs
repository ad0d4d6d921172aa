/*
 * Maps a programming medium description both ways between the hardware medium detection type and
 * the business-logic MediumDetection type. Both methods assign the same ten members directly, with
 * no mapping step, unlike the enum conversions in the sibling extension classes.
 * AvailabilityStatus, MediumType and MediumProperties are therefore passed as they are, without
 * translation, in both directions.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

using global::Galmeria.Phoenix.BusinessLogic.MediumDetection;

internal static class ProgrammingMediumExtensions
{
    /// <summary>
    /// Firmware version, available firmware version and CanBeUpgraded are copied as reported; this
    /// method does not compare the versions or check whether an upgrade is actually possible.
    /// </summary>
    internal static ProgrammingMedium ToPhoenixType(this global::Syrora.MpHal.MediumDetectionManager.ProgrammingMedium programmingMedium)
    {
        return new ProgrammingMedium
                   {
                       AvailabilityStatus = programmingMedium.AvailabilityStatus,
                       AvailableFirmwareVersion = programmingMedium.AvailableFirmwareVersion,
                       CanBeUpgraded = programmingMedium.CanBeUpgraded,
                       ConnectionString = programmingMedium.ConnectionString,
                       FirmwareVersion = programmingMedium.FirmwareVersion,
                       MediumProperties = programmingMedium.MediumProperties,
                       MediumType = programmingMedium.MediumType,
                       Name = programmingMedium.Name,
                       SupportsWiredProgramming = programmingMedium.SupportsWiredProgramming,
                       SupportsWirelessProgramming = programmingMedium.SupportsWirelessProgramming,
                   };
    }

    internal static global::Syrora.MpHal.MediumDetectionManager.ProgrammingMedium ToHalType(this ProgrammingMedium programmingMedium)
    {
        return new global::Syrora.MpHal.MediumDetectionManager.ProgrammingMedium
                   {
                       // Inverse of ToPhoenixType; the two member lists have to stay identical, or
                       // a medium converted to the business type and back would lose a member such
                       // as ConnectionString or MediumProperties.
                       AvailabilityStatus = programmingMedium.AvailabilityStatus,
                       AvailableFirmwareVersion = programmingMedium.AvailableFirmwareVersion,
                       CanBeUpgraded = programmingMedium.CanBeUpgraded,
                       ConnectionString = programmingMedium.ConnectionString,
                       FirmwareVersion = programmingMedium.FirmwareVersion,
                       MediumProperties = programmingMedium.MediumProperties,
                       MediumType = programmingMedium.MediumType,
                       Name = programmingMedium.Name,
                       SupportsWiredProgramming = programmingMedium.SupportsWiredProgramming,
                       SupportsWirelessProgramming = programmingMedium.SupportsWirelessProgramming,
                   };
    }
}
