/*
 * Recalculates per-program gain maps when an adaptation-manager end-step trimmer changes, then
 * re-derives volume-control limits from the new gains. AdaptationManagerEndStepGainValidation
 * turns the old and new end-step choices into a step delta and a progress value. It resets
 * CurrentStep to StartStep and passes both values to the utility. The utility's
 * ComputeNewCurrentGain builds one legalized gain matrix per program slot. EnforceCurrentGain
 * takes that dictionary and writes the Map, CurrentStepChange and volume-control registers. In
 * manual mode the validator returns before any gain is computed.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;

using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.Legalizer;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.TrimmerValidation
{
    /// <summary>
    /// Exported as a singleton ITrimmersValidation. Logging stays null when no logger is injected,
    /// because the constructor parameter is optional.
    /// </summary>
    [Export(typeof(ITrimmersValidation), IsSingleton = true)]
    internal class AdaptationManagerEndStepGainValidation : ITrimmersValidation, ILoggable
    {
        private readonly IAdaptationManagerGainValidationUtility adaptationManagerGainValidationUtility;
        public string Name => nameof(AdaptationManagerEndStepGainValidation);

        public ILogging? Logging { get; }

        [ImportingConstructor]
        public AdaptationManagerEndStepGainValidation(IAdaptationManagerGainValidationUtility adaptationManagerGainValidationUtility, [Instance(IsOptional = true)] ILogging<AdaptationManagerEndStepGainValidation>? logging = null)
        {
            this.adaptationManagerGainValidationUtility = adaptationManagerGainValidationUtility;
            Logging = logging;
        }

        /// <summary>
        /// Returns an empty array when either value cannot be indexed or the side is in manual
        /// mode. Otherwise it rewrites the gain registers and returns every trimmer in
        /// TrimmersToValidate.
        /// </summary>
        public IEnumerable<TrimmerLocator> ValidateTrimmers(TrimmerValidateArguments arguments)
        {
            Trimmer previousEndStepTrimmer = arguments.PreviousTrimmerValue.TrimmerValue;
            // Both indexes are looked up in the previous trimmer's PossibleValues. FindIndex
            // yields -1 when the value is absent, which the check below catches.
            int previousStep = Array.FindIndex(previousEndStepTrimmer.PossibleValues, v => v.Equals(previousEndStepTrimmer.Value));
            TrimmerAction trimmerAction = (TrimmerAction)arguments.ChangeAction;
            string currentValue = trimmerAction.Value;
            int currentStep = Array.FindIndex(previousEndStepTrimmer.PossibleValues, v => v.Equals(currentValue));
            if (currentStep < 0 || previousStep < 0)
            {
                this.Log().Error("Invalid value index(es) {0}, {1}", currentStep, previousStep);
                return Array.Empty<TrimmerLocator>();
            }
            // The action's locator must carry a side; reading Value on a null nullable throws
            // InvalidOperationException.
            StrictSide side = trimmerAction.Locator.Side!.Value;
            Mode adaptationMode = AdaptationManagerHelper.GetAdaptationMode(side, arguments.AccessibleProdRegs);

            // Clearing CompletedAutomaticAdaptation here lets the default end step be recalculated
            // later, and no gains are touched in manual mode.
            if (adaptationMode == Mode.Manual)
            {
                //Ensure that RefreshAdaptationTrimmers will recalculate the default value for the End Step after "Completed Automatic Adaptation" message
                arguments.InstrumentSelectionData.Value(side).CompletedAutomaticAdaptation = null;
                return Array.Empty<TrimmerLocator>();
            }

            DoubleProdRegs startStepProdReg = arguments.AccessibleProdRegs.GetProdReg<DoubleProdRegs>("StartStep", "AdaptationManagerGlobal", side);
            DoubleProdRegs endStepProdReg = arguments.AccessibleProdRegs.GetProdReg<DoubleProdRegs>("EndStep", "AdaptationManagerGlobal", side);
            DoubleProdRegs currentStepProdReg = arguments.AccessibleProdRegs.GetProdReg<DoubleProdRegs>("CurrentStep", "AdaptationManagerGlobal", side);

            // Moves the end step by the change in list position. For example, EndStep 5 with index
            // 2 changed to index 3 gives endDiff 4.
            double endDiff = endStepProdReg.Value + previousStep - currentStep;
            // This value is never negative, since Math.Min caps the subtraction at endDiff. With
            // endDiff 4 and CurrentStep 3 the delta is 1; with CurrentStep 6 it is 4 - 4 = 0.
            double adaptationStepDelta = endDiff - Math.Min(endDiff, currentStepProdReg.Value);
            // For example, StartStep 8 and CurrentStep 3 give a linear progress of 5.
            double currentLinearProgress = startStepProdReg.Value - currentStepProdReg.Value;
            Dictionary<ProgramSlot, double[][]> newGains = adaptationManagerGainValidationUtility.ComputeNewCurrentGain(arguments, side, adaptationStepDelta, currentLinearProgress, adaptationMode);
            // The reset must come after the registers are read for the computation and before
            // enforcement. EnforceCurrentGain reads CurrentStep again, so its delta becomes
            // EndStep minus StartStep.
            currentStepProdReg.Value = startStepProdReg.Value;
            //Enforce the gains
            adaptationManagerGainValidationUtility.EnforceCurrentGain(arguments, side, newGains, adaptationMode);
            return arguments.TrimmersToValidate.ToArray();
        }
    }

    [Export(typeof(IAdaptationManagerGainValidationUtility))]
    internal sealed class AdaptationManagerGainValidationUtility : IAdaptationManagerGainValidationUtility
    {
        private readonly IVolumeControlLimitCalculator vcLimitCalculator;
        private readonly IGainLegalizer gainLegalizer;

        [ImportingConstructor]
        public AdaptationManagerGainValidationUtility(IVolumeControlLimitCalculator vcLimitCalculator, IGainLegalizer gainLegalizer)
        {
            this.vcLimitCalculator = vcLimitCalculator;
            this.gainLegalizer = gainLegalizer;
        }

        /// <summary>
        /// Derives the progress from the registers instead of taking it from the caller, then
        /// delegates to the five-argument overload.
        /// </summary>
        public Dictionary<ProgramSlot, double[][]> ComputeNewCurrentGain(TrimmerValidateArguments arguments, StrictSide side, double adaptationStepDelta, Mode adaptationMode)
        {
            DoubleProdRegs currentStepProdReg = arguments.AccessibleProdRegs.GetProdReg<DoubleProdRegs>("CurrentStep", "AdaptationManagerGlobal", side);
            DoubleProdRegs endStepProdReg = arguments.AccessibleProdRegs.GetProdReg<DoubleProdRegs>("EndStep", "AdaptationManagerGlobal", side);
            // Manual mode uses zero progress. Otherwise progress is EndStep minus CurrentStep,
            // floored at 0: EndStep 5 with CurrentStep 3 gives 2, and CurrentStep 7 gives 0.
            double currentProgress = adaptationMode == Mode.Manual ? 0 : endStepProdReg.Value - Math.Min(endStepProdReg.Value, currentStepProdReg.Value);
            return ComputeNewCurrentGain(arguments, side, currentProgress, adaptationStepDelta, adaptationMode);
        }

        /// <summary>
        /// Builds one gain matrix per program slot from every "Map" register on the given side. An
        /// empty dictionary is returned when there are none.
        /// </summary>
        public Dictionary<ProgramSlot, double[][]> ComputeNewCurrentGain(TrimmerValidateArguments arguments, StrictSide side, double currentProgress, double adaptationStepDelta, Mode adaptationMode)
        {
            var accessibleGains = arguments.AccessibleProdRegs
                .Where(e => e.Locator.Side == side && e.Locator.Name.Equals("Map"))
                .Select(x => x.Locator);
            Dictionary<ProgramSlot, double[][]> newGains = new();
            foreach (HiProdRegsLocator locator in accessibleGains)
            {
                // ProgramId must be set on each Map locator; a null value throws when Value is
                // read.
                ProgramSlot programSlot = locator.ProgramId!.Value.ToStandardProgramSlot();
                MatrixDoubleProdRegs currentGainProdReg = arguments.AccessibleProdRegs.GetProdReg<MatrixDoubleProdRegs>(locator.Name, locator.Unit, locator.Side, locator.ProgramId);
                // The register matrix is copied, so the computation below never mutates the stored
                // Map.
                double[][] currentEndGain = currentGainProdReg.Value.Copy();
                double[][] currentGain = currentEndGain.Copy();
                if (adaptationMode == Mode.Automatic)
                {
                    MatrixDoubleProdRegs stepChangeProdReg = arguments.AccessibleProdRegs.GetProdReg<MatrixDoubleProdRegs>("CurrentStepChange", "AdaptationManager", side, locator.ProgramId!.Value);
                    double[][] currentChange = stepChangeProdReg.Value.Copy();
                    // In automatic mode the gain already applied is removed again. For example,
                    // step change 2 times progress 3 rounds to 6, so an end gain of 20 becomes a
                    // current gain of 14.
                    currentChange.ForEach((i, j) => currentChange[i][j] = Math.Round(stepChangeProdReg.Value[i][j] * currentProgress));
                    currentGain.ForEach((i, j) => currentGain[i][j] = currentEndGain[i][j] - currentChange[i][j]);
                }
                MatrixDoubleProdRegs totalPrescribedStepChangeProdReg = arguments.AccessibleProdRegs.GetProdReg<MatrixDoubleProdRegs>("PrescribedStepChange", "AdaptationManager", side, locator.ProgramId!.Value);
                double[][] totalChange = totalPrescribedStepChangeProdReg.Value.Copy();
                // The prescribed per-step change is scaled by the step delta and rounded. For
                // example, 3 times delta 2 gives 6, so a current gain of 14 becomes 20 before
                // legalization.
                totalChange.ForEach((i, j) => totalChange[i][j] = Math.Round(totalChange[i][j] * adaptationStepDelta));
                double[][] unvalidatedNewCurrentGain = currentGain.Copy();
                unvalidatedNewCurrentGain.ForEach((i, j) => unvalidatedNewCurrentGain[i][j] = currentGain[i][j] + totalChange[i][j]);
                // Legalization here uses the normal limits, because the feedback-limit flag is
                // false.
                double[][] newCurrentGain = LegalizeGain(unvalidatedNewCurrentGain, side, programSlot, arguments, false);
                // The legalized result is bounded by the current gain: ClipBelow when the delta is
                // zero or positive, ClipAbove when it is negative.
                newCurrentGain = adaptationStepDelta >= 0 ? newCurrentGain.ClipBelow(currentGain) : newCurrentGain.ClipAbove(currentGain);
                // Locators that resolve to the same program slot overwrite each other, so the last
                // one wins.
                newGains[programSlot] = newCurrentGain;
            }
            return newGains;
        }

        /// <summary>
        /// Writes the computed gains back to the registers for each "Map" locator on the side.
        /// currentProgramGain must hold an entry for every such slot, or the dictionary indexer
        /// throws KeyNotFoundException.
        /// </summary>
        public void EnforceCurrentGain(TrimmerValidateArguments arguments, StrictSide side, Dictionary<ProgramSlot, double[][]> currentProgramGain, Mode adaptationMode)
        {
            var accessibleGains = arguments.AccessibleProdRegs
                .Where(e => e.Locator.Side.HasValue && e.Locator.Side.Value == side && e.Locator.Name.Equals("Map"))
                .Select(x => x.Locator);

            DoubleProdRegs currentStepProdReg = arguments.AccessibleProdRegs.GetProdReg<DoubleProdRegs>("CurrentStep", "AdaptationManagerGlobal", side);
            DoubleProdRegs endStepProdReg = arguments.AccessibleProdRegs.GetProdReg<DoubleProdRegs>("EndStep", "AdaptationManagerGlobal", side);

            foreach (HiProdRegsLocator locator in accessibleGains)
            {
                ProgramSlot programSlot = locator.ProgramId!.Value.ToStandardProgramSlot();
                double[][] currentGain = currentProgramGain[programSlot];

                MatrixDoubleProdRegs mapProdReg = arguments.AccessibleProdRegs.GetProdReg<MatrixDoubleProdRegs>(locator.Name, locator.Unit, locator.Side, locator.ProgramId);
                MatrixDoubleProdRegs currentStepChangeProdReg = arguments.AccessibleProdRegs.GetProdReg<MatrixDoubleProdRegs>("CurrentStepChange", "AdaptationManager", side, locator.ProgramId!.Value);
                MatrixDoubleProdRegs prescribedStepChange = arguments.AccessibleProdRegs.GetProdReg<MatrixDoubleProdRegs>("PrescribedStepChange", "AdaptationManager", side, locator.ProgramId!.Value);

                if (adaptationMode == Mode.Manual)
                {
                    // In manual mode the computed gain becomes the map directly. CurrentStepChange
                    // is reset to a copy of the full prescribed step change.
                    mapProdReg.Value = currentGain;
                    currentStepChangeProdReg.Value = prescribedStepChange.Value.Copy();
                }
                else
                {
                    // This is the number of steps still to go. It is not clamped, so a CurrentStep
                    // beyond EndStep makes it negative.
                    double currentDelta = endStepProdReg.Value - currentStepProdReg.Value;
                    var totalPrescribedChange = prescribedStepChange.Value.Copy();
                    // The end gain is the current gain plus the prescribed change for the
                    // remaining steps, rounded per element. This time legalization uses the
                    // feedback limit and also refreshes the volume-control limits.
                    totalPrescribedChange.ForEach((i, j) => totalPrescribedChange[i][j] = Math.Round(prescribedStepChange.Value[i][j] * currentDelta));
                    double[][] unvalidatedEndGain = currentGain.Copy();
                    unvalidatedEndGain.ForEach((i, j) => unvalidatedEndGain[i][j] = currentGain[i][j] + totalPrescribedChange[i][j]);
                    double[][] validatedEndGain = LegalizeGainAndVolumeControl(unvalidatedEndGain, side, programSlot, arguments, true);
                    // The stored end gain is clipped against the current gain as its lower bound.
                    validatedEndGain = validatedEndGain.ClipBelow(currentGain);
                    mapProdReg.Value = validatedEndGain;
                    //Update current change
                    if (currentDelta > 0.001)
                    {
                        // This is skipped when about zero steps remain, so the division below
                        // never uses a near-zero divisor.
                        currentStepChangeProdReg.Value.ForEach((i, j) =>
                        {
                            // The actual per-step change is taken from the legalized end gain and
                            // capped by the prescribed change. For example, end 26, current 20 and
                            // 3 steps give 2; with a prescribed change of 3 the stored value is 2.
                            double currentValue = Math.Max(0, Math.Round((validatedEndGain[i][j] - currentGain[i][j]) / currentDelta));
                            currentStepChangeProdReg.Value[i][j] = Math.Min(prescribedStepChange.Value[i][j], currentValue);
                        });
                    }
                }
                //We need to legalize the volume control limits
                LegalizeVolumeControl(mapProdReg.Value.Copy(), side, programSlot, arguments);
            }
        }

        /// <summary>
        /// Run a legalization of the new gain map based on new gain limits from the legalizer
        /// </summary>
        private double[][] LegalizeGain(double[][] map, StrictSide side, ProgramSlot programSlot, TrimmerValidateArguments arguments, bool useFeedbackLimitAsLimit)
        {
            //Get the updated gain limits
            GetGainLimitsArguments limitsArguments = GainLegalizationArgumentsFactory.CreateLimitsArguments(arguments, side, programSlot, useFeedbackLimitAsLimit);
            LegalizerGainLimits gainLimits = gainLegalizer.GetGainLimits(limitsArguments);
            // The loss matrix has the same shape as the map and is filled with 1. An empty map
            // throws here because First has no element to return.
            double[][] flatLossMatrix = DoubleMatrixExtensions.Create(map.Length, map.First().Length, 1);
            GetLegalizedGainArguments legalizationArguments = GainLegalizationArgumentsFactory.CreateLegalizationArguments(arguments, side, programSlot, gainLimits, flatLossMatrix, map);

            return gainLegalizer.GetLegalizedGain(legalizationArguments);
        }

        /// <summary>
        /// Recomputes the local volume-control limits for this side and program, then writes the
        /// merged limits to the global registers of every selected side.
        /// </summary>
        private void LegalizeVolumeControl(double[][] map, StrictSide side, ProgramSlot programSlot, TrimmerValidateArguments arguments)
        {
            HipcConfiguration calculatorHicpInstrumentKey = arguments.InstrumentSelectionData.Value(side).InstrumentKey;
            ProgramId adaptationProgramId = programSlot.ProgramSlotToProgramId();
            // Gain limits here are always requested with the feedback limit as the limit.
            GetGainLimitsArguments limitsArguments = GainLegalizationArgumentsFactory.CreateLimitsArguments(arguments, side, programSlot, true);
            LegalizerGainLimits newGainLimits = gainLegalizer.GetGainLimits(limitsArguments);
            DoubleProdRegs volumeControlMaxLimitProdReg = arguments.AccessibleProdRegs.GetProdReg<DoubleProdRegs>("VolumeControlMaxLimitLocal", "VolumeControl", side, adaptationProgramId);
            DoubleProdRegs volumeControlMinLimitProdReg = arguments.AccessibleProdRegs.GetProdReg<DoubleProdRegs>("VolumeControlMinLimitLocal", "VolumeControl", side, adaptationProgramId);
            StringProdRegs reserveGainProdReg = arguments.AccessibleProdRegs.GetProdReg<StringProdRegs>("ReserveGain", "VolumeControlGlobal", side);
            MatrixDoubleProdRegs linearVentCompensationProdReg = arguments.AccessibleProdRegs.GetProdReg<MatrixDoubleProdRegs>("AppliedLinear", "VentCompensation", side);
            MatrixDoubleProdRegs nonLinearVentCompensationProdReg = arguments.AccessibleProdRegs.GetProdReg<MatrixDoubleProdRegs>("AppliedNonLinear", "VentCompensation", side);
            StringProdRegs reserveGainTypeProdReg = arguments.AccessibleProdRegs.GetProdReg<StringProdRegs>("Type", "VolumeControlGlobal", side);
            VolumeControlLimitReserveGainArguments limitReserveGainArguments = new VolumeControlLimitReserveGainArguments
            {
                ReserveGain = reserveGainProdReg.Value,
                ReserveGainType = reserveGainTypeProdReg.Value,
            };

            // Only the first row of the map and of each vent-compensation matrix is passed to the
            // limit calculator.
            VolumeControlLimitsArguments limitCalculatorArguments = new VolumeControlLimitsArguments
            {
                HiKey = calculatorHicpInstrumentKey,
                SoftGain = (double[])map[0].Clone(),
                MaxGainLimit = newGainLimits.MaximumGain,
                LinearVentCompensation = linearVentCompensationProdReg.Value[0],
                NonLinearVentCompensation = nonLinearVentCompensationProdReg.Value[0]
            };

            // Index 0 of the HCP limits feeds the minimum limit and index 1 feeds the maximum.
            double[] hcpLimits = VolumeControlLimitHelper.GetHCPLimits(arguments.AccessibleProdRegs, vcLimitCalculator.IsLimitAdjustable(calculatorHicpInstrumentKey));
            volumeControlMinLimitProdReg.Value = vcLimitCalculator.GetVolumeControlMinLimitLocal(limitReserveGainArguments, calculatorHicpInstrumentKey, hcpLimits[0]);
            volumeControlMaxLimitProdReg.Value = vcLimitCalculator.GetVolumeControlMaxLimitLocal(limitCalculatorArguments, limitReserveGainArguments, calculatorHicpInstrumentKey, hcpLimits[1]);

            List<double> volumeControlMaxLimitsAdaptationSlot = new() { volumeControlMaxLimitProdReg.Value };
            List<double> volumeControlMinLimitsAdaptationSlot = new() { volumeControlMinLimitProdReg.Value };
            StrictSide otherStrictSide = side.Flip();
            // The other side's stored local limits are merged in only when that side is part of
            // the instrument selection.
            if (arguments.InstrumentSelectionData.HasSide(otherStrictSide))
            {
                DoubleProdRegs oppositeVolumeControlMaxLimitProdReg = arguments.AccessibleProdRegs.GetProdReg<DoubleProdRegs>("VolumeControlMaxLimitLocal", "VolumeControl", otherStrictSide, adaptationProgramId);
                volumeControlMaxLimitsAdaptationSlot.Add(oppositeVolumeControlMaxLimitProdReg.Value);
                DoubleProdRegs oppositeVolumeControlMinLimitProdReg = arguments.AccessibleProdRegs.GetProdReg<DoubleProdRegs>("VolumeControlMinLimitLocal", "VolumeControl", otherStrictSide, adaptationProgramId);
                volumeControlMinLimitsAdaptationSlot.Add(oppositeVolumeControlMinLimitProdReg.Value);
            }

            // The global range is the widest range across both sides. For example, local maxima 10
            // and 12 give 12, and minima -5 and -3 give -5.
            double volumeControlMaxLimit = volumeControlMaxLimitsAdaptationSlot.Max();
            double volumeControlMinLimit = volumeControlMinLimitsAdaptationSlot.Min();

            // The same global limits are written to each selected side, so both sides share one
            // range for this program.
            foreach (StrictSide adaptationStrictSide in arguments.InstrumentSelectionData.StrictSides())
            {
                arguments.AccessibleProdRegs.GetProdReg<DoubleProdRegs>("VolumeControlMaxLimitGlobal", "VolumeControl", adaptationStrictSide, adaptationProgramId).Value = volumeControlMaxLimit;
                arguments.AccessibleProdRegs.GetProdReg<DoubleProdRegs>("VolumeControlMinLimitGlobal", "VolumeControl", adaptationStrictSide, adaptationProgramId).Value = volumeControlMinLimit;
            }
        }

        /// <summary>
        /// The gain is legalized first, and the volume-control limits are then derived from that
        /// legalized gain and not from the raw map.
        /// </summary>
        private double[][] LegalizeGainAndVolumeControl(double[][] map, StrictSide side, ProgramSlot programSlot, TrimmerValidateArguments arguments, bool useFeedbackLimitAsLimit)
        {
            double[][] gain = LegalizeGain(map, side, programSlot, arguments, useFeedbackLimitAsLimit);
            LegalizeVolumeControl(gain, side, programSlot, arguments);
            return gain;
        }
    }
}
