namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using Galmeria.Phoenix.Composition;
    // using Galmeria.Phoenix.BusinessLogic.Gains;
    using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;

    /// <summary>
    /// Validation class to validate the CurrentStep of Adaptation Manager in Auto mode
    /// if the CurrentStep is already computed and the prescription is updated then update the CurrentStep in prod regs to maintain the constant Progress in Hi 
    /// Current value can only be validated in Auto mode
    /// </summary>
    [Export(typeof(ITrimmersValidation), IsSingleton = true)]
    internal class AdaptationManagerProgressGainValidation : ITrimmersValidation
    {
        private readonly IPrescribedAdaptationManagerGlobalSettings prescribedAdaptationManagerGlobalSettings;
        private readonly IAdaptationManagerGainValidationUtility adaptationManagerGainValidationUtility;
        public string Name => nameof(AdaptationManagerProgressGainValidation);

        [ImportingConstructor]
        public AdaptationManagerProgressGainValidation(IAdaptationManagerGainValidationUtility adaptationManagerGainValidationUtility, IPrescribedAdaptationManagerGlobalSettings prescribedAdaptationManagerGlobalSettings)
        {
            this.adaptationManagerGainValidationUtility = adaptationManagerGainValidationUtility;
            this.prescribedAdaptationManagerGlobalSettings = prescribedAdaptationManagerGlobalSettings;
        }
        public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
        {
            var side = ((MatrixTrimmerAction)arguments.ChangeAction).Locator.Side.Value;
            // Reads the stored mode for the side of the matrix action; the cast throws if the
            // change is not a MatrixTrimmerAction.
            var currentMode = AdaptationManagerHelper.GetAdaptationMode(side, arguments.AccessibleProdRegs);

            // No new step is calculated in Manual mode. Because this validation is called on prescription change,
            // the progress should be kept constant.
            if (currentMode == Mode.Manual)
            {
                return Array.Empty<TrimmerLocator>();
            }

            var endStepParameter = arguments.AccessibleProdRegs.GetProdReg<DoubleProdRegs>("EndStep", "AdaptationManagerGlobal", side);

            // If no prescribed start step is available, the progress is computed from the end step only
            var prescribedStartStep = prescribedAdaptationManagerGlobalSettings.PrescribedStartStep.Value(side);
            // Example: EndStep 3 with prescribed start 2 gives 3 - 1 - 1 = 1; with no prescribed
            // start it gives 3 - 0 - 1 = 2.
            double progress = endStepParameter.Value - (prescribedStartStep.HasValue ? prescribedStartStep.Value - 1 : 0) - 1;

            // Auto and Pause both fall through to here and recompute the gain with the stored
            // mode.
            var updatedGains = adaptationManagerGainValidationUtility.ComputeNewCurrentGain(arguments, side, progress, currentMode);
            adaptationManagerGainValidationUtility.EnforceCurrentGain(arguments, side, updatedGains, currentMode);

            return arguments.TrimmersToValidate.ToArray();
        }
    }
}
