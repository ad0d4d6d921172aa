/*
 * Binaural version of the mode change validation. Any change between Manual, Auto and Pause is
 * applied to every side instead of only the changed one. For each side it clears the completed
 * automatic adaptation when entering Auto and derives a progress step from StartStep, CurrentStep
 * and EndStep. It then computes gains under the previous mode and enforces them under the new one.
 * An unchanged mode returns no trimmers.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using Galmeria.Phoenix.Composition;
    // using Galmeria.Phoenix.BusinessLogic.Gains;

    /// <summary>
    /// Basic mode validation to check if mode is set from Auto-Manual and vice versa that startstep and gains are set correspontly
    /// </summary>
    [Export(typeof(ITrimmersValidation), IsSingleton = true)]
    internal class BinauralAdaptationManagerModeValidation : ITrimmersValidation
    {
        private readonly IAdaptationManagerGainValidationUtility adaptationManagerGainValidationUtility;
        public string Name => nameof(BinauralAdaptationManagerModeValidation);

        [ImportingConstructor]
        public BinauralAdaptationManagerModeValidation(IAdaptationManagerGainValidationUtility adaptationManagerGainValidationUtility)
        {
            this.adaptationManagerGainValidationUtility = adaptationManagerGainValidationUtility;
        }

        /// <summary>
        /// Checks if the Trimmer mode changes. If so, computes for each side the progress step from the StartStep and the CurrentStep
        /// and enforces the resulting current gain.
        /// </summary>
        /// <param name="arguments">A <see cref="TrimmerValidateArguments"/></param>
        public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
        {
            var lastTrimmerValue = arguments.PreviousTrimmerValue.TrimmerValue;
            // Safe cast: the later read of Value assumes a trimmer action.
            var trimmerChangeAction = arguments.ChangeAction as TrimmerAction;
            var lastTrimmerValueMode = AdaptationManagerHelper.ConvertToMode(lastTrimmerValue.Value);
            // Both old and new texts must be exact mode names, or ConvertToMode throws.
            var currentMode = AdaptationManagerHelper.ConvertToMode(trimmerChangeAction.Value);
            // Same mode before and after means no gains or settings change.
            if (lastTrimmerValueMode == currentMode)
            {
                // Nothing to do here
                return Array.Empty<TrimmerLocator>();
            }

            // The changed trimmer's side is not used; each side gets the same treatment.
            foreach (var side in arguments.InstrumentSelectionData.StrictSides())
            {
                // Entering Auto clears the side's completed automatic adaptation.
                if (currentMode == Mode.Auto)
                {
                    var instrumentLevel = arguments.InstrumentSelectionData.Value(side);
                    instrumentLevel.CompletedAutomaticAdaptation = null;
                }

                var startStepParameter = arguments.AccessibleProdRegs.GetProdReg<DoubleProdRegs>("StartStep", "AdaptationManagerGlobal", side);
                var currentStepParameter = arguments.AccessibleProdRegs.GetProdReg<DoubleProdRegs>("CurrentStep", "AdaptationManagerGlobal", side);
                var endStepParameter = arguments.AccessibleProdRegs.GetProdReg<DoubleProdRegs>("EndStep", "AdaptationManagerGlobal", side);

                // For example, StartStep 1 and CurrentStep 3 give -2. Switching to Pause keeps
                // this raw value, because neither branch below applies.
                double progressStep = startStepParameter.Value - currentStepParameter.Value;

                if (currentMode == Mode.Manual)
                {
                    // With CurrentStep already at EndStep, a switch to Manual gives a progress
                    // step of 0.
                    if (AdaptationManagerHelper.DoubleEquals(currentStepParameter.Value, endStepParameter.Value))
                    {
                        progressStep = 0;
                    }
                }
                else if (currentMode == Mode.Auto)
                {
                    // Entering Auto reverses the sign, so the example's -2 becomes 2.
                    progressStep = progressStep * (-1);
                }

                // Gains are computed under the mode being left, not the new one.
                var updatedGains = adaptationManagerGainValidationUtility.ComputeNewCurrentGain(arguments, side, progressStep, lastTrimmerValueMode);
                // Enforced under the new mode, side by side within the loop.
                adaptationManagerGainValidationUtility.EnforceCurrentGain(arguments, side, updatedGains, currentMode);
            }
            // Returns a copy of the trimmers to validate.
            return arguments.TrimmersToValidate.ToArray();
        }
    }
}
