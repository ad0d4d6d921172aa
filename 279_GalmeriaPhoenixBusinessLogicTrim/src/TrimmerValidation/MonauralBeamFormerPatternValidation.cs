/*
 * Recomputes InfoBooster registers in place on a beam-former pattern change, then hands off to the
 * sensor-fused audiology validation. That validation receives a predicate which is true whenever
 * the new value is anything but "AdaptiveDir". For example, "AdaptiveDirMediumPerformance" makes
 * the predicate true.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation;

using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

[Export(typeof(ITrimmersValidation), IsSingleton = true)]
internal class MonauralBeamFormerPatternValidation : ITrimmersValidation, ILoggable
{
    private readonly DisableSensorFusedAudiologyValidation disableSensorFusedAudiologyValidation;
    private readonly InfoBoosterCalculator infoBoosterCalculator;

    public ILogging Logging { get; private set; }

    [ImportingConstructor]
    public MonauralBeamFormerPatternValidation(DisableSensorFusedAudiologyValidation disableSensorFusedAudiologyValidation,
        InfoBoosterCalculator infoBoosterCalculator, [Instance(IsOptional = true)] ILogging<MonauralBeamFormerPatternValidation> logging = null)
    {
        Logging = logging;
        this.disableSensorFusedAudiologyValidation = disableSensorFusedAudiologyValidation;
        this.infoBoosterCalculator = infoBoosterCalculator;
    }

    public string Name => "MonauralBeamFormerPatternValidation";

    public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
    {
        // The predicate casts ChangeAction to TrimmerAction, so it assumes the change is a trimmer
        // action.
        bool ShouldUpdateDelegate(TrimmerValidateArguments arg) => !((TrimmerAction) arg.ChangeAction).Value.Equals("AdaptiveDir");

        // InfoBooster is recalculated before delegating, so the delegate sees the updated
        // registers.
        infoBoosterCalculator.Calculate(arguments.AccessibleProdRegs, arguments.InstrumentSelectionData);
        return disableSensorFusedAudiologyValidation.ValidateTrimmers(arguments, ShouldUpdateDelegate);
    }
}
