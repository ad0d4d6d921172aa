/*
 * Extension methods that read an IHearingInstrument's identification, firmware and fitting data
 * and answer simple questions about it: its display name, its serial numbers, whether it has or is
 * paired with a companion, and whether an update or fitting is unfinished. The companion checks
 * all go through HasCompanionBy, which treats placeholder identifiers as no companion.
 */
namespace Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;

public static class HearingInstrumentExtensions
{ 
    private const string UnknownCompanion = "unknown";
    private const string UpdateStatusNone = "None";
    private const string UpdateStatusInitial = "Initial";
    
    public static string GetProductName(this IHearingInstrument hi)
    {
        // Joins the manufacturer name and the model with one space, so "A" and "B" give "A B".
        return hi.IdentificationData.ManufacturerNameString + " " + hi.Model;
    }
    
    public static string GetSerialNumber(this IHearingInstrument hi)
    {
        return hi.IdentificationData.SerialNumber;
    }

    public static string GetCompanionSerialNumber(this IHearingInstrument hi)
    {
        return hi.IdentificationData.CompanionSerialNumber;
    }

    public static bool HasCompanion(this IHearingInstrument hi)
    {
        // A companion counts if either identifier is real, so an all-zero id with a real companion
        // serial number still returns true.
        return HasCompanionBy(hi.IdentificationData.OtherDeviceCompanionId) || HasCompanionBy(hi.IdentificationData.CompanionSerialNumber);
    }

    public static bool IsCompanion(this IHearingInstrument firstHi, IHearingInstrument secondHi)
    {
        bool hasCompanionBySN = HasCompanionBy(firstHi.IdentificationData.CompanionSerialNumber) && firstHi.GetCompanionSerialNumber() == secondHi.GetSerialNumber();
        bool hasCompanionById = HasCompanionBy(firstHi.IdentificationData.OtherDeviceCompanionId) && firstHi.IdentificationData.OtherDeviceCompanionId == secondHi.IdentificationData.ThisDeviceCompanionId;

        return hasCompanionBySN || hasCompanionById;
    }

    /// <summary>
    /// The identifier counts as real only if it is not null or empty, not made only of '0'
    /// characters (for example "0000"), and not "unknown" in any letter case. The empty check runs
    /// first, so All never sees null.
    /// </summary>
    private static bool HasCompanionBy(string? companionIdentifier)
    {
         return string.IsNullOrEmpty(companionIdentifier) is false && companionIdentifier.All(s => s.Equals('0')) is false && UnknownCompanion.Equals(companionIdentifier, StringComparison.InvariantCultureIgnoreCase) is false;
    }

    public static bool IsInUpdateState(this IHearingInstrument hearingInstrument)
    {
        // A missing update token alone rules out an update state; a null status with a token
        // present counts as updating, since null differs from both "None" and "Initial".
        string? updateStatus = hearingInstrument.FirmwareData.UpdateStatus;
        
        return hearingInstrument.FirmwareData.UpdateToken.HasValue && updateStatus != UpdateStatusNone && updateStatus != UpdateStatusInitial;
    }
    
    public static bool IsIncompleteFittingSession(this IHearingInstrument hearingInstrument)
    {
        return hearingInstrument.FittingState == FittingState.Incomplete;
    }
    
    public static bool IsIncompleteRemoteFitting(this IHearingInstrument hearingInstrument)
    {
        // The "is true" pattern makes a null value count as false.
        return hearingInstrument.RecoverableSettingsFound is true;
    }
}
