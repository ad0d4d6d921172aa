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
    internal class AdaptationManagerModeValidation : ITrimmersValidation
    {
        private readonly IAdaptationManagerGainValidationUtility adaptationManagerGainValidationUtility;
        public string Name => nameof(AdaptationManagerModeValidation);

        [ImportingConstructor]
        public AdaptationManagerModeValidation(IAdaptationManagerGainValidationUtility adaptationManagerGainValidationUtility)
        {
            this.adaptationManagerGainValidationUtility = adaptationManagerGainValidationUtility;
        }

        /// <summary>
        /// Checks if the Trimmer mode changes. If so, computes the progress step from the StartStep and the CurrentStep
        /// and enforces the resulting current gain for the side of the changed trimmer.
        /// </summary>
        /// <param name="arguments">A <see cref="TrimmerValidateArguments"/></param>
        public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
        {
            var lastTrimmerValue = arguments.PreviousTrimmerValue.TrimmerValue;
            var trimmerChangeAction = (TrimmerAction)arguments.ChangeAction;
            var lastTrimmerValueMode = AdaptationManagerHelper.ConvertToMode(lastTrimmerValue.Value);
            var currentMode = AdaptationManagerHelper.ConvertToMode(trimmerChangeAction.Value);
            // Re-selecting the same mode is a no-op: no gains are recomputed and no trimmers are
            // reported.
            if (lastTrimmerValueMode == currentMode)
            {
                // Nothing to do here
                return Array.Empty<TrimmerLocator>();
            }

            var side = trimmerChangeAction.Locator.Side.Value;
            var instrumentLevel = arguments.InstrumentSelectionData.Value(side);

            // Switching into Auto clears the completed-adaptation marker for this side.
            if (currentMode == Mode.Auto)
            {
                instrumentLevel.CompletedAutomaticAdaptation = null;
            }

            var startStepParameter = arguments.AccessibleProdRegs.GetProdReg<DoubleProdRegs>("StartStep", "AdaptationManagerGlobal", side);
            var currentStepParameter = arguments.AccessibleProdRegs.GetProdReg<DoubleProdRegs>("CurrentStep", "AdaptationManagerGlobal", side);
            var endStepParameter = arguments.AccessibleProdRegs.GetProdReg<DoubleProdRegs>("EndStep", "AdaptationManagerGlobal", side);

            // Steps already travelled, counted negative when CurrentStep is above StartStep, e.g.
            // start 1, current 3 gives -2.
            double progressStep = startStepParameter.Value - currentStepParameter.Value;

            if (currentMode == Mode.Manual)
            {
                // Leaving Auto after the end step was reached applies no further gain change.
                if (AdaptationManagerHelper.DoubleEquals(currentStepParameter.Value, endStepParameter.Value))
                {
                    progressStep = 0;
                }
            }
            else if (currentMode == Mode.Auto)
            {
                // Going to Auto reverses the direction, so the example above becomes +2.
                progressStep = progressStep * (-1);
            }

            // The gain is computed against the previous mode, then enforced under the new one; the
            // two calls must stay in this order.
            var updatedGains = adaptationManagerGainValidationUtility.ComputeNewCurrentGain(arguments, side, progressStep, lastTrimmerValueMode);
            adaptationManagerGainValidationUtility.EnforceCurrentGain(arguments, side, updatedGains, currentMode);

            // Only this side's ear is recomputed, but every pending trimmer is reported for
            // revalidation.
            return arguments.TrimmersToValidate.ToArray();
        }
    }
}
