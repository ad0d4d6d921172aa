/*
 * Validates the program key on/off change by delegating to the shared control-direction helper
 * with the local program change enable register name, and returns whatever locators that helper
 * produces.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    /// <summary>
    /// Validates the Prog key On/Off.
    /// </summary>
    [Export(typeof(ITrimmersValidation), IsSingleton = true)]
    internal class BinauralProgramSwitchOnOffValidation : ITrimmersValidation
    {
        /// <summary>
        /// A private instance built here rather than imported.
        /// </summary>
        private readonly ControlDirectionValidationHelper controlDirectionValidationHelper = new ControlDirectionValidationHelper();

        public string Name => nameof(BinauralProgramSwitchOnOffValidation);

        public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
        {
            string nameOfTage = nameof(LocalControl.LocalProgramChangeEnable);
            return controlDirectionValidationHelper.ControlDirectionValidation(arguments, nameOfTage);
        }
    }
}
