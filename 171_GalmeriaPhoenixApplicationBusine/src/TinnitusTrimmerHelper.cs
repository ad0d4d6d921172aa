/*
 * Checks whether a list of trimmer path strings contains the tinnitus on/off trimmer of a program
 * slot. It also checks for the max wearing time trimmer of a slot and side, by comparing the unit,
 * slot, name and side parts.
 */
namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public static class TinnitusTrimmerHelper
{
    public static bool ContainsTinnitusOnOffTrimmer(
        string[] trimmerPath,
        string activeProgramSlot)
    {
        return trimmerPath.Any(p => 
            TrimmerPath.GetPart(p, TrimmerPathKey.Unit) == "Tinnitus" &&
            TrimmerPath.GetPart(p, TrimmerPathKey.ProgramSlot) == activeProgramSlot &&
            TrimmerPath.GetPart(p, TrimmerPathKey.Name) == "TinnitusOnOff");
    }

    public static bool ContainsTinnitusMaxWearingTimeTrimmer(
        string[] trimmerPath,
        string activeProgramSlot,
        string side)
    {
        // activeProgramSlot is already a string, so ToString leaves it unchanged. The side is
        // compared exactly as given, so it must be in the same form the paths use.
        return trimmerPath
            .Where(p =>
                TrimmerPath.GetPart(p, TrimmerPathKey.Unit) == "Tinnitus" &&
                TrimmerPath.GetPart(p, TrimmerPathKey.ProgramSlot) == activeProgramSlot.ToString() &&
                TrimmerPath.GetPart(p, TrimmerPathKey.Name) == "MaxWearingTime" &&
                TrimmerPath.GetPart(p, TrimmerPathKey.Side) == side)
            .Any();
    }
}
