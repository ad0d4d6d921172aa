namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    // using Galmeria.Phoenix.BusinessLogic.Gains;

    /// <summary>
    /// Validation class to when Manaul control can be used to all or single Adaptation Manager sides
    /// </summary>
    [Export(typeof(ITrimmersValidation), IsSingleton = true)]
    internal class ManualAdaptationManagerGainValidation : ITrimmersValidation, ILoggable
    {
        private readonly IAdaptationManagerGainValidationUtility adaptationManagerGainValidationUtility;
        public string Name => nameof(ManualAdaptationManagerGainValidation);
        public ILogging Logging { get; }

        [ImportingConstructor]
        public ManualAdaptationManagerGainValidation(IAdaptationManagerGainValidationUtility adaptationManagerGainValidationUtility, [Instance(IsOptional = true)] ILogging<ManualAdaptationManagerGainValidation> logging = null)
        {
            this.adaptationManagerGainValidationUtility = adaptationManagerGainValidationUtility;
            Logging = logging;
        }
        public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
        {
            // Retrieve the previous value of the Start Step trimmer and compute its index position with reference to the possible values
            var previousStartStepTrimmer = arguments.PreviousTrimmerValue.TrimmerValue;
            // Positions in PossibleValues, not raw values, are what make up the Manual progress
            // amount.
            var previousTrimmerValueIndex = Array.FindIndex(previousStartStepTrimmer.PossibleValues, v => v.Equals(previousStartStepTrimmer.Value));

            // Retrieve the current value of the Start Step trimmer and compute its index position with reference to the possible values
            var trimmerChangeAction = (TrimmerAction)arguments.ChangeAction;
            var currentValue = trimmerChangeAction.Value;

            var currentValueIndex = Array.FindIndex(previousStartStepTrimmer.PossibleValues, v => v.Equals(currentValue));

            // Check if the retrieved indexes are both non negative, otherwise return no trimmer to revert
            if (currentValueIndex < 0 || previousTrimmerValueIndex < 0)
            {
                this.Log().Error("Invalid value index(es) {0}, {1}", currentValueIndex, previousTrimmerValueIndex);
                return Array.Empty<TrimmerLocator>();
            }

            List<StrictSide> locatorSides = new List<StrictSide>();
            // Manual mode can be used to all or single Adaptation Manager sides
            List<TrimmerLocator> modifiableAdaptationManagers = new List<TrimmerLocator>();
            // An action without a side applies to every selected side, which also covers matrix
            // trimmers.
            if (!trimmerChangeAction.Locator.Side.HasValue)
            {
                // also reverts trimmers used in Matrix
                locatorSides = arguments.InstrumentSelectionData.StrictSides().ToList();
            }
            else
            {
                locatorSides.Add(trimmerChangeAction.Locator.Side.Value);
            }

            foreach (StrictSide side in locatorSides)
            {
                var instrumentLevel = arguments.InstrumentSelectionData.Value(side);
                // Any manual change restarts the automatic-adaptation record for the side.
                instrumentLevel.CompletedAutomaticAdaptation = null;

                foreach (TrimmerLocator trimmerReachedMaxValue in arguments.TrimmersToValidate)
                {
                    // Each trimmer to validate is re-created once per side, so two sides double
                    // the returned list.
                    TrimmerLocator trimmerLocatorSingleSide = new TrimmerLocator(
                        trimmerReachedMaxValue.Scope,
                        side,
                        trimmerReachedMaxValue.ProgramSlot,
                        trimmerReachedMaxValue.Unit,
                        trimmerReachedMaxValue.Name);

                    modifiableAdaptationManagers.Add(trimmerLocatorSingleSide);
                }

                var modeParameter = arguments.AccessibleProdRegs.GetProdReg<StringProdRegs>("Mode", "AdaptationManagerGlobal", side);
                var currentStepParameter = arguments.AccessibleProdRegs.GetProdReg<DoubleProdRegs>("CurrentStep", "AdaptationManagerGlobal", side);
                var endStepParameter = arguments.AccessibleProdRegs.GetProdReg<DoubleProdRegs>("EndStep", "AdaptationManagerGlobal", side);
                var startStepParameter = arguments.AccessibleProdRegs.GetProdReg<DoubleProdRegs>("StartStep", "AdaptationManagerGlobal", side);
                var currentMode = AdaptationManagerHelper.ConvertToMode(modeParameter.Value);
                // Progress uses the mode stored before this change; it is read per side, so the
                // ears may differ.
                double progress = currentMode == Mode.Manual ? (currentValueIndex - previousTrimmerValueIndex) : (startStepParameter.Value - currentStepParameter.Value);

                // The gain must be computed before the mode and steps are overwritten below.
                var updatedGains = adaptationManagerGainValidationUtility.ComputeNewCurrentGain(arguments, side, progress, currentMode);

                // Revert updates mode to Manual
                modeParameter.Value = "Manual";
                currentMode = Mode.Manual;
                currentStepParameter.Value = startStepParameter.Value;
                if (endStepParameter.Value <= startStepParameter.Value)
                {
                    // EndStep is pushed past StartStep, but never beyond 3.
                    endStepParameter.Value = Math.Min(startStepParameter.Value + 1, 3);
                }

                adaptationManagerGainValidationUtility.EnforceCurrentGain(arguments, side, updatedGains, currentMode);
            }

            // Only the per-side copies are returned, never the original, possibly side-less
            // locators.
            return modifiableAdaptationManagers;
        }
    }
}
