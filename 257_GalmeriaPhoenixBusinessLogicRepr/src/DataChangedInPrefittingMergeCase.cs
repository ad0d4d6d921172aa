/*
 * Handles data changed in prefitting. It excludes every general retain item except binaural
 * pairing, program labels and CROS, and every program retain item except CROS. The transfer itself
 * is inherited from DefaultMergeCase. Both post-processing steps do nothing and return true, so
 * this case cannot fail in post-processing.
 */
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.ReprescribeEngine;

internal sealed class DataChangedInPrefittingMergeCase : DefaultMergeCase
{
    /// <inheritdoc />
    internal override RetainGeneral[] ExcludeGeneral { get; } = AllRetainGeneralValues.Except(new[] { RetainGeneral.BinauralPairing, RetainGeneral.ProgramLabels, RetainGeneral.CROS }).ToArray();

    /// <inheritdoc />
    internal override RetainProgram[] ExcludeProgram { get; } = AllRetainProgramValues.Except(new[] { RetainProgram.CROS }).ToArray();

    public DataChangedInPrefittingMergeCase(ReprescriptionCause represcriptionCause, MergeCaseUtilities utilities, ReprescriptionOptions options)
        : base(represcriptionCause, utilities, options)
    {
    }

    /// <inheritdoc />
    protected override bool PostProcessGeneral(HIProdRegs fittedProdRegs, HIProdRegs prescribedProdRegs, ISessionDataWrapper sessionData, ISideProgramInfo programInfo, StrictSide side)
    {
        return true;
    }

    /// <inheritdoc />
    protected override bool PostProcessProgram(ISessionDataWrapper sessionData, ISideProgramInfo programInfo, StrictSide side, ProgramId programId)
    {
        return true;
    }
}
