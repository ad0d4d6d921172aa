/*
 * Reacts to a StartStep trimmer change on one side. It finds the old and new values in the
 * trimmer's possible values and reads the side's adaptation manager settings. From these it
 * derives a progress and a progress step and asks the gain utility for new gains. Those gains are
 * computed before CurrentStep and EndStep are rewritten. The code then copies StartStep into
 * CurrentStep and keeps EndStep above StartStep, which can force Manual mode. Finally it enforces
 * the gains with the resulting mode.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    using System;
    using System.Linq;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using System.Collections.Generic;
    // using Galmeria.Phoenix.BusinessLogic.Gains;

    /// <summary>
    /// Validation class to update the CurrentStep of Adaptation Manager based on the updated StartStep parameter
    /// </summary>
    [Export(typeof(ITrimmersValidation), IsSingleton = true)]
    internal class AdaptationManagerStartStepGainValidation : ITrimmersValidation, ILoggable
    {
        private readonly IAdaptationManagerGainValidationUtility adaptationManagerGainValidationUtility;
        public string Name => nameof(AdaptationManagerStartStepGainValidation);
        public ILogging Logging { get; }

        [ImportingConstructor]
        public AdaptationManagerStartStepGainValidation(IAdaptationManagerGainValidationUtility adaptationManagerGainValidationUtility, [Instance(IsOptional = true)] ILogging<AdaptationManagerStartStepGainValidation> logging = null)
        {
            this.adaptationManagerGainValidationUtility = adaptationManagerGainValidationUtility;
            Logging = logging;
        }
        public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
        {
            // Retrieve the previous value of the Start Step trimmer and compute its index position with reference to the possible values
            var previousStartStepTrimmer = arguments.PreviousTrimmerValue.TrimmerValue;
            // FindIndex returns -1 when the value is not among the possible values, which the
            // check below catches.
            var previousTrimmerValueIndex = Array.FindIndex(previousStartStepTrimmer.PossibleValues, v => v.Equals(previousStartStepTrimmer.Value));

            // Retrieve the current value of the Start Step trimmer and compute its index position with reference to the possible values
            var trimmerChangeAction = (TrimmerAction)arguments.ChangeAction;
            var currentValue = trimmerChangeAction.Value;

            // The new value is searched in the previous trimmer's list, so both indexes share one
            // ordering and their difference counts steps.
            var currentValueIndex = Array.FindIndex(previousStartStepTrimmer.PossibleValues, v => v.Equals(currentValue));

            // Check if the retrieved indexes are both non negative, otherwise return no trimmer to update
            if (currentValueIndex < 0 || previousTrimmerValueIndex < 0)
            {
                // Either index being -1 means no step distance can be computed, so nothing is
                // changed and no trimmer is returned.
                this.Log().Error("Invalid value index(es) {0}, {1}", currentValueIndex, previousTrimmerValueIndex);
                return Array.Empty<TrimmerLocator>();
            }

            var side = trimmerChangeAction.Locator.Side.Value;

            // Kept as a reference so the mode text can be switched to Manual further down.
            var modeParameter = arguments.AccessibleProdRegs.GetProdReg<StringProdRegs>("Mode", "AdaptationManagerGlobal", side);
            var endStepParameter = arguments.AccessibleProdRegs.GetProdReg<DoubleProdRegs>("EndStep", "AdaptationManagerGlobal", side);
            var startStepParameter = arguments.AccessibleProdRegs.GetProdReg<DoubleProdRegs>("StartStep", "AdaptationManagerGlobal", side);
            var currentStepParameter = arguments.AccessibleProdRegs.GetProdReg<DoubleProdRegs>("CurrentStep", "AdaptationManagerGlobal", side);
            // Uses the same Mode setting as modeParameter; text that is not Manual, Auto or Pause
            // throws here.
            var currentMode = AdaptationManagerHelper.GetAdaptationMode(side, arguments.AccessibleProdRegs);

            // Only Manual mode clears the side's CompletedAutomaticAdaptation.
            if (currentMode == Mode.Manual)
            {
                var instrumentLevel = arguments.InstrumentSelectionData.Value(side);
                instrumentLevel.CompletedAutomaticAdaptation = null;
            }

            // Manual uses the index distance, for example moving from index 1 to index 3 gives 2.
            // Other modes use StartStep minus CurrentStep, for example 2 - 1 = 1.
            double progress = currentMode == Mode.Manual ? (currentValueIndex - previousTrimmerValueIndex) : (startStepParameter.Value - currentStepParameter.Value);
            // Never negative: EndStep 3 with CurrentStep 2 gives 3 - 2 = 1, and CurrentStep 4
            // gives 3 - 3 = 0. Manual always uses 0.
            double progressStep = currentMode == Mode.Manual ? 0 : (endStepParameter.Value - Math.Min(endStepParameter.Value, currentStepParameter.Value));

            // Gains are taken here, while CurrentStep and EndStep still hold their values from
            // before this change.
            var updatedGains = adaptationManagerGainValidationUtility.ComputeNewCurrentGain(arguments, side, progressStep, progress, currentMode);

            // CurrentStep restarts at StartStep.
            currentStepParameter.Value = startStepParameter.Value;

            if (endStepParameter.Value <= startStepParameter.Value)
            {
                // EndStep moves one step past StartStep but is capped at 3. For example, StartStep
                // 2 gives 3, and StartStep 3 also gives 3.
                endStepParameter.Value = Math.Min(startStepParameter.Value + 1, 3);
                // When the cap leaves EndStep equal to StartStep in Auto, there is no room to
                // advance, so both the stored mode and the local mode become Manual.
                if (currentMode == Mode.Auto && AdaptationManagerHelper.DoubleEquals(endStepParameter.Value, startStepParameter.Value))
                {
                    modeParameter.Value = "Manual";
                    currentMode = Mode.Manual;
                }
            }

            // Enforcement uses the mode after any switch to Manual above.
            adaptationManagerGainValidationUtility.EnforceCurrentGain(arguments, side, updatedGains, currentMode);
            return arguments.TrimmersToValidate.ToArray();
        }
    }
}
