/*
 * Moves each requested side's hearing-instrument gain toward a target spectrum and reports what
 * the adjustment ran into. For every input side, SetGainToTarget reads the gain trimmer and
 * computes a per-frequency delta: target minus LTASS, minus vent compensation when that toggle is
 * on, above the close frequency only. It checks that delta for a pinched tube and turns it into a
 * trimmer action that applies the same delta at every level. All actions run in one trimmer engine
 * call against the live session. A copy of the session taken just before that call is then used
 * for the high-frequency safety check and for the feedback-limit check, which replays the actions
 * on the copy through a different trimmer. Per-side flags and deltas are gathered in Sideable
 * values and returned together.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;
using Syrora.MpConfig;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using System.Linq;
using System.Collections.Generic;
using static System.FormattableString;
using static Galmeria.Phoenix.BusinessLogic.TrimmerEngine.MatrixTrimmer;

namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine
{
    /// <summary>
    /// Registered as a singleton, so one instance serves every caller; its only state is the
    /// readonly collaborators and the logger set in the constructor.
    /// </summary>
    [Export(typeof(IInstrumentGainAdjuster), IsSingleton = true)]
    public class InstrumentGainAdjuster : IInstrumentGainAdjuster, ILoggable
    {
        private readonly ITrimmerEngine trimmerEngine;
        private readonly IQueryConstantsModel configuration;
        private readonly IQueryFeatureTogglesConfiguration featureToggles;
        private readonly IHighFrequencySafetyCheck highFrequencySafetyCheck;
        private readonly ICloseFrequencyCalculator closeFrequencyCalculator;

        /// <summary>
        /// Sensor name under which vent compensation data is logged, both when it is read and when
        /// it is applied in the delta computation.
        /// </summary>
        private const string InverseVirSensorName = "InverseVIR";
        private const string AutomaticGainAdjustmentSensorName = "AutomaticGainAdjustment";
        
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public InstrumentGainAdjuster(ITrimmerEngine trimmerEngine, IQueryConstantsModel configuration, IQueryFeatureTogglesConfiguration featureToggles, IHighFrequencySafetyCheck highFrequencySafetyCheck, ICloseFrequencyCalculator closeFrequencyCalculator, [Instance(IsOptional = true)] ILogging<InstrumentGainAdjuster> logging = null)
        {
            Logging = logging;
            this.trimmerEngine = trimmerEngine;
            this.configuration = configuration;
            this.featureToggles = featureToggles;
            this.highFrequencySafetyCheck = highFrequencySafetyCheck;
            this.closeFrequencyCalculator = closeFrequencyCalculator;
        }

        /// <summary>
        /// Read on every access, so a toggle change takes effect on the next SetGainToTarget call.
        /// </summary>
        private bool VentCompensationToggleOn => featureToggles.IsEnabled(FeatureName.VentCompensation);

        /// <summary>
        /// Builds the vent compensation spectrum from the "Full" matrix of the "VentCompensation"
        /// general unit. Row 2 of that matrix supplies the values, and the frequencies come from a
        /// configuration constant looked up for the side's instrument key.
        /// </summary>
        private Spectrum GetVentCompensation(SessionData sessionData, StrictSide side)
        {
            var ventCompensationRegs = GetMatrixProdRegs(sessionData.HISystemConfiguration.HIProdRegs, side, "VentCompensation", "Full");
            Logging?.Sensor(ventCompensationRegs, InverseVirSensorName, Invariant($"{nameof(AutoFitEngine)}: VentCompensation - All Levels"));
            return new Spectrum
            {
                Frequencies = configuration.GetConstant<double[]>("ASTHI.GainMPOInterfaceCenterFrequencies", sessionData.InstrumentSelection.Value(side).InstrumentKey.ToHearingDeviceConfiguration()),
                Values = ventCompensationRegs[2]
            };
        }

        /// <summary>
        /// Allows zero, one or two inputs, and two only when they name different sides. Inputs with
        /// Left and Right pass, Left and Left throws, and three inputs throw whatever their sides
        /// are.
        /// </summary>
        private void ThrowOnInvalidInputArgs(IInstrumentGainAdjusterInput[] inputs)
        {
            var sides = inputs.Select(i => i.Side).ToArray();

            if (sides.Length > 2)
                throw new ArgumentException("The adjustment routine is designed to handle a single level only (65db) hence a maximum of two sides!");
            if (sides.Length == 2 && sides[0] == sides[1])
                throw new ArgumentException("Duplicate sides detected! The adjustment routine only handles a single level hence we expect opposite sides for a binuaral adjustment!");
        }

        /// <summary>
        /// Adjusts gain for each valid input side and returns the engine result together with
        /// per-side flags, the affected sides and the computed deltas. The live session passed in
        /// is modified by the trimmer engine.
        /// </summary>
        public IInstrumentGainAdjusterOutput SetGainToTarget(SessionData sessionData, IInstrumentGainAdjusterInput[] inputs)
        {
            this.Log().Info("SetGainToTarget method - START");

            ThrowOnInvalidInputArgs(inputs);

            // Each flag Sideable starts empty, and a side is assigned only when that side is
            // processed, so a side with no trimmer leaves these outputs unset for it.
            Sideable<bool> feedbackLimited = new Sideable<bool>();
            Sideable<bool> pinchedTubeDetected = new Sideable<bool>();
            Sideable<bool> highFrequencyAdjustmentDetected = new Sideable<bool>();
            Sideable<Spectrum> deltaGainOutput = new Sideable<Spectrum>();
            List<MatrixTrimmerAction> trimmerActions = new List<MatrixTrimmerAction>(2);
            List<StrictSide> sidesToAdjust = new List<StrictSide>(2);
            Sideable<MatrixTrimmer> gainTrimmers = new Sideable<MatrixTrimmer>();

            foreach (var input in inputs)
            {
                var gainTrimmer = GetGainTrimmer(sessionData, input.Side);
                // The trimmer is recorded even when it is null, before the null check skips the
                // side.
                gainTrimmers.Assign(input.Side, gainTrimmer);

                if (gainTrimmer == null)
                {
                    this.Log().Warn($"Gain trimmer was not found, AutoFit cannot adjust gain trimmer on {input.Side} side");
                    continue;
                }

                LogMatrixTrimmer(gainTrimmer, AutomaticGainAdjustmentSensorName, "GainTrimmer before automatic gain adjustment - All Levels", input.Side);

                Spectrum ventCompensation = null;
                if (VentCompensationToggleOn)
                {
                    ventCompensation = GetVentCompensation(sessionData, input.Side);
                }
                var instrumentKey = sessionData.InstrumentSelection.Value(input.Side).InstrumentKey;
                
                // The delta is placed on the trimmer's own frequency grid, so it lines up one to
                // one with the trimmer's columns when the action is built.
                var deltaGain = ComputeDeltaGain(input.Target, input.Ltass, gainTrimmer.Frequencies, ventCompensation, instrumentKey);

                deltaGainOutput.Assign(input.Side, deltaGain);

                // Pinched-tube detection only sets a flag; the delta is still applied to that
                // side.
                if (DetectPinchedTube(deltaGain))
                {
                    pinchedTubeDetected.Assign(input.Side, true);
                    this.Log().Info($"Pinched tube was detected on {input.Side} side");
                }
                
                MatrixTrimmerAction trimmerAction = CreateTrimmerAction(gainTrimmer, deltaGain);
                trimmerActions.Add(trimmerAction);
                // sidesToAdjust and trimmerActions are filled in the same order, so entry i of
                // each refers to the same side.
                sidesToAdjust.Add(input.Side);
            }

            var trimmerParameter = new TrimmerParameter(sessionData);
            TrimmerActionResult gainAdjustmentResult = null;
            
            // When no side had a trimmer, nothing is executed, TrimmerActionResult stays null and
            // the safety and feedback flags stay empty.
            if (trimmerActions.Any())
            {
                // The copy keeps the pre-adjustment state that both checks below compare against,
                // because Execute changes sessionData.
                var sessionBeforeAdjustment = sessionData.Copy();

                gainAdjustmentResult = trimmerEngine.Execute(trimmerParameter, trimmerActions.ToArray());

                highFrequencyAdjustmentDetected = CheckHighAdjustmentSafetyCheck(sessionBeforeAdjustment, sessionData, sidesToAdjust);
                // Must run after the main Execute, because CheckFeedbackLimit rewrites the locator
                // of every action in the list to a different trimmer.
                feedbackLimited = CheckFeedbackLimit(sessionBeforeAdjustment, sessionData, trimmerActions);
            }

            if (this.Log().IsSensorEnabled(AutomaticGainAdjustmentSensorName))
            {
                // Sides are taken from the inputs rather than from sidesToAdjust, so a side whose
                // trimmer was missing is looked up and logged again here.
                var adjustedSides = inputs.Select(x => x.Side).Distinct().ToArray();
                foreach (var adjustedSide in adjustedSides)
                {
                    LogMatrixTrimmer(GetGainTrimmer(sessionData, adjustedSide), AutomaticGainAdjustmentSensorName, "GainTrimmer after automatic gain adjustment - All Levels", adjustedSide);
                }
            }

            return new InstrumentGainAdjusterOutput
            {
                TrimmerActionResult = gainAdjustmentResult,
                FeedbackLimitApplied = feedbackLimited,
                PinchedTubeDetected = pinchedTubeDetected,
                HighFrequencyHighAdjustmentDetected = highFrequencyAdjustmentDetected,
                SidesAffected = sidesToAdjust.ToArray(),
                SpeechmappingDeltaGain = deltaGainOutput
            };
        }

        /// <summary>
        /// Replays the same deltas on the pre-adjustment copy through the "GainSTIG" trimmer. It
        /// then compares that result with the live session, where the deltas went through the
        /// feedback-limited trimmer, and a side counts as feedback limited if any gain value came
        /// out lower in the live session.
        /// </summary>
        private Sideable<bool> CheckFeedbackLimit(SessionData originalSession, SessionData trimmedSession, List<MatrixTrimmerAction> actions)
        { 
            Sideable<bool> feedbackLimitedOutput = new Sideable<bool>();
            foreach (var action in actions)
            {
                // Changes the callers' action objects in place; only the locator name is replaced,
                // so side, levels and deltas stay the same.
                action.Locator = action.Locator.CloneWithName("GainSTIG");
            }
           
            // Execute applies to originalSession, so after this call its prodregs hold the
            // GainSTIG result that IsGainLimited treats as the unlimited reference.
            var parameter = new TrimmerParameter(originalSession);
            trimmerEngine.Execute(parameter, actions.ToArray());

            var originalHiProdRegs = originalSession.HISystemConfiguration.HIProdRegs;
            var feedbackLimitedProdRegs = trimmedSession.HISystemConfiguration.HIProdRegs;

            // One entry per distinct side named in the actions, taken from the rewritten locators.
            foreach (StrictSide side in actions.Select(a => a.Locator.Side.Value).Distinct())
            {
                bool isGainLimited = IsGainLimited(originalHiProdRegs, side, feedbackLimitedProdRegs);
                feedbackLimitedOutput.Assign(side, isGainLimited);
            }

            return feedbackLimitedOutput;
        }

        /// <summary>
        /// Runs the injected high-frequency check once per side, passing the session before and
        /// after adjustment, and stores each side's answer.
        /// </summary>
        public Sideable<bool> CheckHighAdjustmentSafetyCheck(SessionData originalSession, SessionData gainAdjustedSession, IEnumerable<StrictSide> sides)
        {
            Sideable<bool> highFrequencyHighGainAdjustment = new Sideable<bool>();
            foreach (var side in sides)
            {
                bool hfHighGainDetected = highFrequencySafetyCheck.Check(side, originalSession, gainAdjustedSession);
                highFrequencyHighGainAdjustment.Assign(side, hfHighGainDetected);
            }

            return highFrequencyHighGainAdjustment;
        }

        /// <summary>
        /// Returns true at the first level and frequency where the reference gain exceeds the
        /// limited gain under DoubleComparer(3). For example, a reference of 25 against a limited
        /// 22 gives true. It walks the dimensions of the reference matrix and indexes the limited
        /// matrix with the same indices.
        /// </summary>
        private bool IsGainLimited(Sideable<HIProdRegs> originalProdRegs, StrictSide side, Sideable<HIProdRegs> limitedProdRegs)
        { 
            double[][] originalMatrixProdRegs = GetMatrixProdRegs(originalProdRegs, side, ProgramId.ProgramA, "Gain", "Map");
            double[][] gainStigLimitedMatrixProdRegs = GetMatrixProdRegs(limitedProdRegs, side, ProgramId.ProgramA, "Gain", "Map");

            // A Compare result of 1 means the first value is greater than the second.
            var comparer = new DoubleComparer(3);
            for (var levelIndex = 0; levelIndex < originalMatrixProdRegs.Length; levelIndex++)
            {
                var originalValuesForLevel = originalMatrixProdRegs[levelIndex];
                var gainStigLimitedValuesForLevel = gainStigLimitedMatrixProdRegs[levelIndex];

                for (var frequencyIndex = 0; frequencyIndex < originalValuesForLevel.Length; frequencyIndex++)
                {
                    if (comparer.Compare(originalValuesForLevel[frequencyIndex], gainStigLimitedValuesForLevel[frequencyIndex]) == 1)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Finds a matrix by unit name and property name in the side's general units. It returns
        /// null, after a warning, when the units, the unit or the property is missing, and the
        /// first unit and property with a matching name are used.
        /// </summary>
        private double[][] GetMatrixProdRegs(Sideable<HIProdRegs> prodRegs, StrictSide side, string unitName, string propertyName)
        {
            var prodRegsUnits = prodRegs.Value(side).GeneralUnits;
            if (prodRegsUnits == null)
            {
                this.Log().Warn(Invariant($"{nameof(GetMatrixProdRegs)}: Prodregs not found"));
                return null;
            }

            var prodRegsUnit = Array.Find(prodRegsUnits, u => u.Name == unitName);
            if (prodRegsUnit == null)
            {
                this.Log().Warn(Invariant($"{nameof(GetMatrixProdRegs)}: Prodregs for unit:{unitName} not found"));
                return null;
            }

            var matrixProdReg = Array.Find(prodRegsUnit.MatrixDouble, u => u.Name == propertyName);
            if (matrixProdReg == null)
            {
                this.Log().Warn(Invariant($"{nameof(GetMatrixProdRegs)}: Prodregs for unit:{unitName} property:{propertyName} not found"));
                return null;
            }
            return matrixProdReg.Value;
        }

        /// <summary>
        /// Same lookup as the overload above, but it searches the units of the given program
        /// instead of the general units.
        /// </summary>
        private double[][] GetMatrixProdRegs(Sideable<HIProdRegs> prodRegs, StrictSide side, ProgramId program, string unitName, string propertyName)
        {
            var programUnits = prodRegs.Value(side)[program].ProgramUnits;
            if (programUnits == null)
            {
                this.Log().Warn(Invariant($"{nameof(GetMatrixProdRegs)}: Prodregs for program {program} not found"));
                return null;
            }
            
            var programUnit = Array.Find(programUnits, u => u.Name == unitName);
            if (programUnit == null)
            {
                this.Log().Warn(Invariant($"{nameof(GetMatrixProdRegs)}: Prodregs for program:{program} unit:{unitName} not found"));
                return null;
            }

            var matrixProdReg = Array.Find(programUnit.MatrixDouble, u => u.Name == propertyName);
            if (matrixProdReg == null)
            {
                this.Log().Warn(Invariant($"{nameof(GetMatrixProdRegs)}: Prodregs for program:{program} unit:{unitName} property:{propertyName} not found"));
                return null;
            }
            return matrixProdReg.Value;
        }
        
        /// <summary>
        /// If hearing instrument mic sealing is poor like vented or damaged tube then the measured delta gain is checked for DRI requirements:
        /// At the frequencies 0.5kHz, 1kHz and 2kHz delta gain should exceed 20dB, 20dB, 15dB
        /// </summary>
        private bool DetectPinchedTube(Spectrum delta)
        {
            // The three limit points are fixed at 500, 1000 and 2000 Hz. Reading the limit
            // spectrum at its own frequencies returns exactly 20, 20 and 15.
            var pinchedTubeLimits = new Spectrum() { Frequencies = new[] { 500.0, 1000.0, 2000.0 }, Values = new[] { 20.0, 20.0, 15.0 } };

            var comparer = new DoubleComparer(3);
            // Counts the points where the delta exceeds the limit. For example, deltas of 22, 18
            // and 16 exceed at 500 and 2000 Hz, which gives 2, so a pinched tube is reported.
            var comparisons = pinchedTubeLimits.Frequencies
                .Count(freq => {
                    var deltaValue = delta.GetValue(freq);
                    var pinchedTubeValue = pinchedTubeLimits.GetValue(freq, extrapolationMethod: SpectrumExtensions.ExtrapolationMethod.Constant);

                    return comparer.Compare(deltaValue, pinchedTubeValue) == 1;
                });
            
            return comparisons >= 2;
        }

        /// <summary>
        /// Create trimmer action applying the calculated deltas at all levels
        /// </summary>
        private MatrixTrimmerAction CreateTrimmerAction(MatrixTrimmer gainTrimmer, Spectrum deltaGain)
        {
            // One row per trimmer level, each filled with the same per-frequency delta.
            double[][] gainTrimmerDeltas = new double[gainTrimmer.Levels.Length][];

            for (int i = 0; i < gainTrimmerDeltas.Length; i++)
            {
                // Each row gets its own copy, so changing one level's row does not change the
                // others or deltaGain.
                gainTrimmerDeltas[i] = deltaGain.Values.Copy();
            }

            return new MatrixTrimmerAction
            {
                CrossoverFrequencies = gainTrimmer.CrossoverFrequencies,
                Frequencies = gainTrimmer.Frequencies,
                Levels = gainTrimmer.Levels,
                Locator = gainTrimmer.Locator,
                Delta = gainTrimmerDeltas
            };
        }

        private MatrixTrimmer GetGainTrimmer(SessionData sessionData, StrictSide side)
        {
            var trimmerParameter = new TrimmerParameter(sessionData);
            
            // Always targets Program1 and the gain trimmer named GainStigLimitedToFeedback on the
            // requested side. FirstOrDefault returns null when the engine finds no such trimmer.
            var trimmerLocator = TrimmerLocator.Parse(Invariant($"SystemPart=HearingInstrument\\Side={side}\\ProgramSlot=Program1\\Unit=Gain\\Name=GainStigLimitedToFeedback"));
            var gainTrimmer = trimmerEngine.GetMatrixTrimmers(trimmerParameter, new[] { trimmerLocator }).FirstOrDefault();

            return gainTrimmer;
        }
        
        /// <summary>
        /// Deltas are computed only above the close frequency. Close frequency is calculated from the instrument key using
        /// ICloseFrequencyCalculator.
        /// Deltas are specified at the gain module frequencies, within the range covered by both the target and LTASS,
        /// so the target and LTASS values are interpolated at the gain module frequencies before computing the deltas.
        /// </summary>
        private Spectrum ComputeDeltaGain(Spectrum target, Spectrum output, double[] gainFrequencies, Spectrum ventCompensation, HipcConfiguration instrumentKey)
        {
            LogSpectrum(target, AutomaticGainAdjustmentSensorName, "Target - in original frequencies");
            LogSpectrum(output, AutomaticGainAdjustmentSensorName, "LTASS - in original frequencies");
            
            // A target with a single frequency can only be extended as a constant; with two or
            // more points, linear extrapolation is used.
            var extrapolationMethod = target.Frequencies.Length == 1 ? SpectrumExtensions.ExtrapolationMethod.Constant : SpectrumExtensions.ExtrapolationMethod.Linear;
            // firstFreq and lastFreq bound the grid to the range that both target and LTASS cover.
            // For example, with gain frequencies 250, 500 and 1000, a target starting at 400 and
            // LTASS starting at 300, firstFreq is 500. First and Last throw
            // InvalidOperationException if no grid frequency qualifies.
            var firstFreq = gainFrequencies.First(x => x >= target.Frequencies.First() && x >= output.Frequencies.First());
            var lastFreq = gainFrequencies.Last(x => x <= target.Frequencies.Last() && x <= output.Frequencies.Last());

            var closeFreq = closeFrequencyCalculator.CalculateCloseFrequency(instrumentKey);

            // Values start at zero, so frequencies outside the band or at or below the close
            // frequency get no change.
            Spectrum deltaGain = new Spectrum()
            {
                Frequencies = gainFrequencies.Copy(),
                Values = new double[gainFrequencies.Length],
            };
            if (ventCompensation != null)
            {
                LogSpectrum(ventCompensation, InverseVirSensorName, "VentCompensation(InverseVIR) to be subtracted from the correction delta");
            }

            for (int i = 0; i < gainFrequencies.Length; i++)
            {
                // The close frequency is excluded (strict greater-than) and the band ends are
                // included. Example: at 2000 Hz, target 30, LTASS 20 and vent compensation 4 give
                // a delta of 6.
                if (gainFrequencies[i] > closeFreq && gainFrequencies[i] >= firstFreq && gainFrequencies[i] <= lastFreq)
                {
                    deltaGain.Values[i] = target.GetValue(gainFrequencies[i], extrapolationMethod: extrapolationMethod)
                        - output.GetValue(gainFrequencies[i])
                        - (ventCompensation == null ? 0 : ventCompensation.GetValue(gainFrequencies[i]));
                }
            }

            LogSpectrum(deltaGain, AutomaticGainAdjustmentSensorName, "Delta (Target - LTASS) - in interpolated frequencies");

            return deltaGain;
        }
       
        private void LogSpectrum(Spectrum item, string sensorName, string description)
        {
            // Builds the summary text only when the sensor is enabled. For three frequencies the
            // printed indices are 0, 1, 1 and 2.
            if (this.Log().IsSensorEnabled(sensorName))
            {
                // The summary prints the first two and last two frequencies. With fewer than four
                // points, some values repeat.
                var freq = item.Frequencies; var numberOfElements = freq.Length;
                this.Log().Sensor(item, sensorName,
                    Invariant($"\n\t[{nameof(InstrumentGainAdjuster)}]\n") +
                    Invariant($"\t[{description}]\n") +
                    Invariant($"\tFrequencies = [{freq[0]}, {freq[Math.Min(1, numberOfElements - 1)]}, ..., ") +
                    Invariant($"\t{freq[Math.Max(numberOfElements - 2, 0)]}, {freq[numberOfElements - 1]}]\n") +
                    Invariant($"\tNumber of elements = {numberOfElements}\n  ")
                );
            }
        }

        /// <summary>
        /// The whole trimmer object is handed to the sensor as its payload; the text carries only
        /// the class name, the description and the side.
        /// </summary>
        private void LogMatrixTrimmer(MatrixTrimmer trimmers, string sensorName, string description, StrictSide side)
        {
            if (this.Log().IsSensorEnabled(sensorName))
            {
                this.Log().Sensor(trimmers, sensorName,
                    Invariant($"\n\t[{nameof(InstrumentGainAdjuster)}]\n") +
                    Invariant($"\t[{description} - {side}]\n  ")
                );
            }
        }
    }
}
