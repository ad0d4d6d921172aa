/*
 * Reports whether the selected instruments support audible indicators on SEUS and the
 * AudibleIndicators feature toggle is on. DoesSelectionSupportsAudibleIndicatorsOnSEUS reads the
 * generation from the session's selection snapshot and passes the parsed version to
 * InstrumentGenerationSupportsAudibleIndicatorsOnSEUS. The cached result is cleared on
 * instrument-data and requery events for the current session.
 */
using System;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.Application.BusinessTierFacade;
[Export(new Type[] { typeof(ICondition) }, IsSingleton = true)]
internal sealed class AudibleIndicatorsOnSEUSEnabledCondition : ConditionBase
{
    private readonly IInstrumentSelectionManager instrumentSelectionManager;
    private readonly IQueryFeatureTogglesConfiguration featureToggles;

    [ImportingConstructor]
    public AudibleIndicatorsOnSEUSEnabledCondition(IInstrumentSelectionManager instrumentSelectionManager, IQueryFeatureTogglesConfiguration featureToggles, ConditionSupport conditionSupport)
        : base(conditionSupport)
    {
        this.instrumentSelectionManager = instrumentSelectionManager;
        this.featureToggles = featureToggles;
    }

    public override string Id
    {
        get { return "IsAudibleIndicatorsOnSEUSSupported"; }
    }

    protected override bool IsTrue(object payload)
    {
        // The && short-circuits, so the toggle is only queried when the selection check passes.
        // With no selected side the result is false whatever the toggle says.
        return DoesSelectionSupportsAudibleIndicatorsOnSEUS() && featureToggles.IsEnabled(FeatureName.AudibleIndicators);
    }
    
    protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
    {
        IsInvalidatedWhenInstrumentDataChanges(fittingContext);
        this.IsInvalidatedBy<InstrumentSettingsRequerySuggestedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
    }

    private bool DoesSelectionSupportsAudibleIndicatorsOnSEUS()
    {
        var instrumentSelection = instrumentSelectionManager.GetInstrumentSelectionSnapshot(Context().FittingSessionId);
        // The loop returns on the first side whose generation parses, so later sides are never
        // checked. If the left string fails to parse and the right is "8.0", the right side alone
        // decides.
        foreach (var side in instrumentSelection.StrictSides())
        {
            if (global::System.Version.TryParse(instrumentSelection.Value(side).InstrumentGeneration, out var version))
            {
                return version.InstrumentGenerationSupportsAudibleIndicatorsOnSEUS();
            }
        }

        // Reached when no side is selected or no generation string parses.
        return false;
    }
}
