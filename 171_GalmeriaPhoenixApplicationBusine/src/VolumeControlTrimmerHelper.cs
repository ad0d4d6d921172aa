/*
 * Finds the first matrix trimmer of the VolumeControl unit for a side, program slot and name,
 * using the internal TrimmerHelper lookup. Returns null when nothing matches.
 */
using Galmeria.Phoenix.BusinessLogic;
using TrimmerManager = Galmeria.Phoenix.BusinessLogic.TrimmerManager;

namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public static class VolumeControlTrimmerHelper
{
    public static TrimmerManager.MatrixTrimmer? TryGetSideTrimmer(
        IEnumerable<TrimmerManager.MatrixTrimmer> trimmers,
        StrictSide side,
        ProgramSlot programSlot,
        string trimmerName)
    {
        return TrimmerHelper.TryGetSideTrimmer(trimmers, side, programSlot, "VolumeControl", trimmerName);
    }
}
