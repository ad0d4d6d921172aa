/*
 * Binds the local-controls logic to program-change registers and adds control-direction locators
 * to the base result.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation;

using Galmeria.Phoenix.Composition;
using System.Collections.Generic;
using System.Linq;

[Export(typeof(ITrimmersValidation), IsSingleton = true)]
internal class ProgramSwitchOnOffValidation : LocalControlsValidationBase
{
    [ImportingConstructor]
    public ProgramSwitchOnOffValidation()
    : base ("ProgramSwitchOnOffValidation", "LocalProgramChangeEnable", "BinauralProgramSelection", "BinauralProgramChangeOnOff")
    {   }

    protected override IEnumerable<TrimmerLocator> GetTrimmersForValidation(TrimmerValidateArguments arguments)
    {
        // A new ControlDirectionValidation is built with a null argument on each call.
        ControlDirectionValidation controlDirectionValidation = new ControlDirectionValidation(null);
        IEnumerable<TrimmerLocator> locatorsFromControlDirectionValidatiopn = controlDirectionValidation.ValidateTrimmers(arguments);

        // The base locators come first, and Distinct drops any that control-direction validation
        // repeats.
        return base.GetTrimmersForValidation(arguments).Concat(locatorsFromControlDirectionValidatiopn).Distinct();
    }
}
