/*
 * Reports whether bimodal fitting is available. The session must have no CROS reception, exactly
 * one side must be selected, and that side's active program must expose all four BiModal trimmers.
 * IsTrue checks these in that order and stops at the first that fails. Its cached result is
 * cleared on CROS reception changes, requery suggestions and instrument-data events for the
 * current session.
 */
using System;
using System.Linq;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager.Cros;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade;

[Export(typeof(ICondition), IsSingleton = true)]
internal sealed class BimodalAvailableCondition : ConditionBase
{
    private readonly ITrimmerManager trimmerManager;
    private readonly ICROSManager crosManager;
    private readonly IInstrumentSelectionManager instrumentSelectionManager;

    [ImportingConstructor]
    public BimodalAvailableCondition(ConditionSupport conditionSupport, ITrimmerManager trimmerManager, ICROSManager crosManager, IInstrumentSelectionManager instrumentSelectionManager) : base(conditionSupport)
    {
        this.trimmerManager = trimmerManager;
        this.crosManager = crosManager;
        this.instrumentSelectionManager = instrumentSelectionManager;
    }

    public override string Id
    {
        get { return "IsBimodalAvailable"; }
    }

    protected override bool IsTrue(object payload)
    {
        string sessionId = Context().FittingSessionId;
        if (string.IsNullOrEmpty(sessionId))
        {
            return false;
        }

        // Active CROS reception rules bimodal out before the selection is even read.
        if (this.crosManager.GetCROSReception(sessionId))
        {
            return false;
        }

        var sides = this.instrumentSelectionManager.GetInstrumentSelectionSnapshot(sessionId)
            .StrictSides()
            .ToArray();
        // Exactly one side is required: a two-sided selection or an empty one returns false.
        if (sides.Length == 1)
        {
            StrictSide side = sides[0];

            // These are trimmer names under the BiModal unit; each is combined with the side and
            // the active program slot into a full path.
            var requiredFittingsSettingsPaths = new[]
            {
                "FrequencyCutoffActive",
                "FrequencyCutoffThreshold",
                "LowFrequencyEmphasis",
                "OverallLoudness"
            };

            // Counts the paths found across all four queries. With three of the four present the
            // count is 3, not 4, and the result is false.
            int actualFittingsFoundCount = requiredFittingsSettingsPaths
                .Select(n => TrimmerPathHelper.Create(SystemPart.HearingInstrument, side, ProgramSlot.ActiveProgram, "BiModal", n))
                .SelectMany(p => this.trimmerManager.QueryTrimmerPaths(sessionId, p))
                .Count();

            bool areAllPathsFound = actualFittingsFoundCount == requiredFittingsSettingsPaths.Length;
            return areAllPathsFound;
        }

        return false;
    }

    protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
    {
        this.IsInvalidatedBy<CrosReceptionChangedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
        this.IsInvalidatedBy<InstrumentSettingsRequerySuggestedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
        this.IsInvalidatedWhenInstrumentDataChanges(fittingContext);
    }
}
