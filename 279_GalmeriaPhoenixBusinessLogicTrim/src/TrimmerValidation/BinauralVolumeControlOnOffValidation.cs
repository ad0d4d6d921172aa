/*
 * Validates the volume control on/off change by running two helpers in order. The binaural program
 * control check, which may change program selection registers, runs first. Control-direction
 * validation for the local volume control enable register follows. The result is the queued
 * trimmers, then both helpers' locators, with duplicates kept.
 */
using System.Linq;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    /// <summary>
    /// Validates the VC On/Off.
    /// </summary>
    [Export(typeof(ITrimmersValidation), IsSingleton = true)]
    internal class BinauralVolumeControlOnOffValidation : ITrimmersValidation
    {
        private readonly ControlDirectionValidationHelper controlDirectionValidationHelper;
        private readonly BinauralProgramSwitchOnOffValidationHelper binauralProgramSwitchOnOffValidationHelper;

        [ImportingConstructor]
        public BinauralVolumeControlOnOffValidation(ControlDirectionValidationHelper controlDirectionValidationHelper, BinauralProgramSwitchOnOffValidationHelper binauralProgramSwitchOnOffValidationHelper)
        {
            this.controlDirectionValidationHelper = controlDirectionValidationHelper;
            this.binauralProgramSwitchOnOffValidationHelper = binauralProgramSwitchOnOffValidationHelper;
        }

        public string Name => nameof(BinauralVolumeControlOnOffValidation);

        public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
        {
            string nameOfTage = nameof(LocalControlVolumeControl.LocalVolumeControlEnable);
            // Called before the direction helper, so its register changes are already made when
            // that helper is invoked.
            var trimmerLocators = binauralProgramSwitchOnOffValidationHelper.ValidateBinauralProgramControl(arguments);
            trimmerLocators = trimmerLocators.Concat(controlDirectionValidationHelper.ControlDirectionValidation(arguments, nameOfTage));
            return arguments.TrimmersToValidate.Concat(trimmerLocators);
        }
    }
}
