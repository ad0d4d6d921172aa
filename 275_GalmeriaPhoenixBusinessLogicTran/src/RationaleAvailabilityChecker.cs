/*
 * Answers which fitting rationales an instrument offers and which rationale a program uses. The
 * variability model is injected lazily and resolved on the first rationale query.
 */
using System;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine;

/// <summary>
/// Provides methods for checking rationales availability.
/// </summary>
[Export(new Type[] { typeof(IRationaleAvailabilityChecker)}, IsSingleton = true)]
public class RationaleAvailabilityChecker : IRationaleAvailabilityChecker
{
    private readonly Lazy<IQueryVariabilityModel> queryVariabilityModel;

    [ImportingConstructor]
    public RationaleAvailabilityChecker(Lazy<IQueryVariabilityModel> queryVariabilityModel)
    {
        this.queryVariabilityModel = queryVariabilityModel;
    }

    /// <inheritdoc />
    public string GetProgramRationaleName(InstrumentSelectionData selectionData, ProgramId programId)
    {
        // The null-conditional chain returns null when programs, setups or a matching program id
        // is absent.
        return selectionData.Programs?.ProgramSetups?.FirstOrDefault(u => u.ProgramId == programId)?.RationaleName;
    }

    /// <inheritdoc />
    public string[] GetAvailableInstrumentRationales(HipcConfiguration instrumentKey)
    {
        var variabilityModel = queryVariabilityModel.Value;
        var availableRoundedMinDuringWorkRationales = variabilityModel.GetVariants("FSVM.FittingRationale");
        // Without an availability variant, every globally listed rationale is returned. Otherwise
        // only those also listed for this instrument are returned, distinct and in global-list
        // order as Intersect yields them.
        if (variabilityModel.GetVariant("FSVM.FittingRationaleAvailability") == null)
        {
            return availableRoundedMinDuringWorkRationales.ToArray();
        }

        var paradigmRationales = variabilityModel.GetVariants(instrumentKey.ToHearingDeviceConfiguration(), "FVM.FittingRationale");
        return availableRoundedMinDuringWorkRationales.Intersect(paradigmRationales).ToArray();
    }
}
