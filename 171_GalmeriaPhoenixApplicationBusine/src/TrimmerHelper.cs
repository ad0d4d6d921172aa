/*
 * Internal lookups that return the first trimmer, or matrix trimmer, whose path matches a side,
 * unit and name, plus a program slot for matrix trimmers. The comparison is done by
 * TrimmerPath.IsMatchingTrimmerPath.
 */
using Galmeria.Phoenix.BusinessLogic;
using TrimmerManager = Galmeria.Phoenix.BusinessLogic.TrimmerManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade;

internal static class TrimmerHelper
{
    public static TrimmerManager.Trimmer? TryGetSideTrimmer(
        IEnumerable<TrimmerManager.Trimmer> trimmers,
        StrictSide side,
        string trimmerUnit,
        string trimmerName)
    {
        // Duplicates return the first match and no match returns null. The side must match
        // exactly, so a star side part is not accepted here.
        return trimmers.FirstOrDefault(trimmer =>
            TrimmerPath.IsMatchingTrimmerPath(trimmer.Path, side, trimmerUnit, trimmerName));
    }

    public static TrimmerManager.MatrixTrimmer? TryGetSideTrimmer(
        IEnumerable<TrimmerManager.MatrixTrimmer> trimmers,
        StrictSide side,
        ProgramSlot programSlot,
        string trimmerUnit,
        string trimmerName)
    {
        return trimmers.FirstOrDefault(trimmer =>
            TrimmerPath.IsMatchingTrimmerPath(trimmer.Path, side, programSlot, trimmerUnit, trimmerName));
    }
}
