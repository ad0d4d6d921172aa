/*
 * Handles a noise-reduction attenuation change. It first recomputes InfoBooster registers, which
 * returns the incoming trimmers. It then runs the sensor-fused audiology validation with a
 * predicate that is true only when the new value is "Off". The two locator sets are merged without
 * duplicates.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation;

using System.Collections.Generic;
using Galmeria.Phoenix.Composition;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;

[Export(typeof(ITrimmersValidation), IsSingleton = true)]
internal class NoiseReductionAttenuationValidation : ITrimmersValidation
{
    private readonly InfoBoosterValidation infoBoosterValidation;
    private readonly DisableSensorFusedAudiologyValidation disableSensorFusedAudiologyValidation;

    [ImportingConstructor]
    public NoiseReductionAttenuationValidation(InfoBoosterValidation infoBoosterValidation, DisableSensorFusedAudiologyValidation disableSensorFusedAudiologyValidation)
    {
        this.infoBoosterValidation = infoBoosterValidation;
        this.disableSensorFusedAudiologyValidation = disableSensorFusedAudiologyValidation;
    }

    public string Name => "NoiseReductionAttenuationValidation";

    public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
    {
        // Only an "Off" value triggers the update path; for example "On" gives false. The cast
        // assumes a trimmer action.
        bool ShouldUpdateDelegate(TrimmerValidateArguments arg) => ((TrimmerAction) arg.ChangeAction).Value.Equals("Off");

        // Runs first, so the InfoBooster registers are already updated when the second validation
        // runs.
        var locatorsFromInfoBooster = infoBoosterValidation.ValidateTrimmers(arguments);
        var locatorsFromDisableSensorFusedAudiologyValidation = disableSensorFusedAudiologyValidation.ValidateTrimmers(arguments, ShouldUpdateDelegate);

        var locators = locatorsFromInfoBooster.Concat(locatorsFromDisableSensorFusedAudiologyValidation);
        return locators.Distinct();
    }
}
