using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Syrora.AudiologyService;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.TinnitusEngine
{
    /// <summary>
    /// Class that legalizes shaping levels which are above regulatory limits.
    /// </summary>
    [Export(typeof(TinnitusShapingLevelLegalizer), IsSingleton = false)]
    public class TinnitusShapingLevelLegalizer : ILoggable
    {
        private readonly IRealEarEngine realEarEngine;
        private readonly IAcousticalTransformation acousticalTransformation;
        private readonly IQueryConstantsModel constants;
        private readonly TinnitusSimulator simulator;

        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public TinnitusShapingLevelLegalizer(
            IRealEarEngine realEarEngine,
            IAcousticalTransformation acousticalTransformation,
            IQueryConstantsModel constants,
            TinnitusSimulator simulator,
            [Instance(IsOptional = true)] ILogging<TinnitusShapingLevelLegalizer> logging = null)
        {
            this.realEarEngine = realEarEngine;
            this.acousticalTransformation = acousticalTransformation;
            this.constants = constants;
            this.simulator = simulator;
            this.Logging = logging;
        }

        /// <summary>
        /// Legalizes the shaping level according to current fitting rationale.
        /// </summary>
        /// <param name="sessionData">The session data containing the preferred VC-setting.</param>
        /// <param name="shapingLevel">The tinnitus shaping level.</param>
        /// <param name="side">The side of the stereo session data for which to legalize</param>
        /// <param name="program">The program for which to legalize</param>
        /// <param name="lowBand">The index for the lowest frequency band to trim.</param>
        /// <param name="highBand">The index for the highest frequency band to trim.</param>
        public bool LegalizeShapingLevel(SessionData sessionData, double[] shapingLevel, double[] original, StrictSide side, ProgramSlot program, int lowBand, int highBand, bool decreaseWhenRegulatoryLimitExceeded)
        {
            // The wrapper is built before the band range is checked, so a failure while building
            // it surfaces before the range exception.
            var sessionDataWrapper = new SessionDataWrapper(sessionData, side, program);

            // Rejects a trimmed range outside the array or one where the low band index is above
            // the high band index; equal indices (a single band) are allowed.
            if (lowBand < 0 || highBand >= shapingLevel.Length || lowBand > highBand)
            {
                throw new ArgumentException("Invalid trimmed bands range");
            }

            var instrumentConstants = new TinnitusInstrumentConstants(sessionDataWrapper.Instrument, this.constants);

            // All per-band arrays below are indexed in step with shapingLevel, so they must have
            // the same band count.
            var standardFreqs = instrumentConstants.GetStandardFrequencies();
            var fitCrossoverFreqs = instrumentConstants.GetFitCrossoverFrequencies();
            // The tolerance curve is the lower bound that every band is clamped to, both here and
            // in every later rounding pass.
            var toleranceCurve = TinnitusCommonAlgorithms.CalculateMinimumLevelValues(
                standardFreqs,
                fitCrossoverFreqs,
                instrumentConstants.GetStandardBandwidthCorrection());

            // Calculate shaping level with max volume control setting.
            var defaultShapingLevel = DoubleArrayExtensions.Create(150d, shapingLevel.Length);
            var shapingDefaultLevel = sessionDataWrapper.SimulateTinnitus(defaultShapingLevel, simulator);

            // Compute max shaping limit based on tolerance curve and tinnitus sound with vc at max
            var maxShapingLevel = TinnitusCommonAlgorithms.CalculateMaximumLevelValues(
                standardFreqs,
                fitCrossoverFreqs,
                toleranceCurve,
                shapingDefaultLevel.Values.Values);

            // Clamps first, so smoothing and the limit loop start from a level already inside the
            // tolerance and maximum curves.
            AdjustShapingLevelToLimits(shapingLevel, toleranceCurve, maxShapingLevel);

            var fitFrequencies = instrumentConstants.GetFitFrequencies();
            // The smoothing crossover is the geometric mean of the two edge fit frequencies, e.g.
            // bands at 500 Hz and 2000 Hz give 1000 Hz.
            var crossover = Math.Sqrt(fitFrequencies[lowBand] * fitFrequencies[highBand]);

            TinnitusCommonAlgorithms.ReduceLevelVariation(fitFrequencies, shapingLevel, instrumentConstants.GetDeltaGTinnitus(), crossover);

            // Counts only the extra passes after the first, since ApplyLimits increments it just
            // before each recursive call.
            int loopIterationCounter = 0;
            // The sensor times only the limit loop; the clamping and smoothing above fall outside
            // it.
            using (this.Log().CreatePerformanceSensor("TinnitusLegalizer", "LegalizeShapingLevel - adjusting Levels to limits loop"))
            {
                // Adjust the level until it has no regulatory limits
                var result = ApplyLimits(
                    shapingLevel,
                    original,
                    toleranceCurve,
                    maxShapingLevel,
                    sessionDataWrapper,
                    instrumentConstants,
                    ref loopIterationCounter,
                    decreaseWhenRegulatoryLimitExceeded);

                this.Log().Debug($"LegalizeShapingLevel additional loop iterations: {loopIterationCounter}");
                return result;
            }
        }

        /// <summary>
        /// Legalizes multiple shaping levels according to current fitting rationale.
        /// </summary>
        /// <param name="sessionData">The session data containing the preferred VC-setting.</param>
        /// <param name="shapingLevels">The tinnitus shaping levels.</param>
        /// <param name="side">The side of the stereo session data for which to legalize</param>
        /// <param name="programs">The programs for which to legalize</param>
        /// <returns>An array of bools, one for each program, indicating if the level exceeds the limits</returns>
        /// <exception cref="ArgumentException">If the lengths of the array parameters do not match the number of programs, or if no programs are given</exception>
        public bool[] LegalizeShapingLevel(
            SessionData sessionData,
            double[][] shapingLevels,
            StrictSide side,
            ProgramSlot[] programs)
        {
            // Every program must come with one shaping-level array, and at least one program is
            // required.
            if (programs.IsNullOrEmpty())
            {
                throw new ArgumentException("No programs specified");
            }
            if (shapingLevels == null)
            {
                throw new ArgumentException("shaping level parameter(s) cannot be null");
            }
            if (shapingLevels.Length != programs.Length)
            {
                throw new ArgumentException("Array parameter lengths do not match the number of programs");
            }

            // Keep the original shaping levels since we might want to use the original shaping level in case of regulatory compliance errors.
            var originalShapingLevels = shapingLevels.Copy();

            // The wrapper is built for the first program only; instrument constants and limits
            // below come from it and are shared by all programs.
            var sessionDataWrapper = new SessionDataWrapper(sessionData, side, programs[0]);

            var instrumentConstants = new TinnitusInstrumentConstants(sessionDataWrapper.Instrument, this.constants);

            var standardFreqs = instrumentConstants.GetStandardFrequencies();
            var fitCrossoverFreqs = instrumentConstants.GetFitCrossoverFrequencies();
            var toleranceCurve = TinnitusCommonAlgorithms.CalculateMinimumLevelValues(
                standardFreqs,
                fitCrossoverFreqs,
                instrumentConstants.GetStandardBandwidthCorrection());
            // Every program requests the same flat 150 level, sized from the first program's band
            // count.
            var defaultShapingLevel = DoubleArrayExtensions.Create(150d, shapingLevels[0].Length);
            var requestedShapingLevels = new double[shapingLevels.Length][];

            for (int i = 0; i < programs.Length; i++)
            {
                // Each entry refers to the same array instance, not a separate copy.
                requestedShapingLevels[i] = defaultShapingLevel;
            }

            // Calculate shaping level with max volume control setting and when all tinnitus programs are used to shape tinnitus levels.
            var shapingDefaultLevel = sessionDataWrapper.SimulateTinnitus(requestedShapingLevels, simulator, programs);
            var maximumShapingLevels = new double[programs.Length][];

            for (int i = 0; i < programs.Length; i++)
            {
                // Compute max shaping limit based on tolerance curve and tinnitus sound with vc at max
                maximumShapingLevels[i] = TinnitusCommonAlgorithms.CalculateMaximumLevelValues(
                    standardFreqs,
                    fitCrossoverFreqs,
                    toleranceCurve,
                    shapingDefaultLevel[i].Values.Values);

                // Each program is clamped against the shared tolerance curve but its own maximum
                // curve.
                AdjustShapingLevelToLimits(shapingLevels[i], toleranceCurve, maximumShapingLevels[i]);
            }

            // Each flag is true when that program's level had to be lowered in the first pass of
            // the loop.
            bool[] overallLevelLimitProgramFlags = null;
            int loopIterationCounter = 0;
            using (this.Log().CreatePerformanceSensor("TinnitusLegalizer", "LegalizeShapingLevel for all programs - adjusting Levels to limits loop"))
            {
                //Adjust the level until all of the colaterary programs has no regulatory limits.
                overallLevelLimitProgramFlags = ApplyLimits(
                    shapingLevels,
                    programs,
                    originalShapingLevels,
                    toleranceCurve,
                    maximumShapingLevels,
                    sessionDataWrapper,
                    instrumentConstants,
                    ref loopIterationCounter);
            }
            if (this.Log().IsDebugEnabled)
            {
                this.Log().Debug($"LegalizeShapingLevel for all programs additional loop iterations: {loopIterationCounter}");
            }
            return overallLevelLimitProgramFlags;
        }

        /// <summary>
        /// Lowers every program that breaks a limit, rounds and clamps all programs, and repeats
        /// while any program was lowered. Only the flags of this outermost pass are returned; those
        /// of the repeated passes are discarded.
        /// </summary>
        private bool[] ApplyLimits(
            double[][] shapingLevels,
            ProgramSlot[] programs,
            double[][] originalShapingLevels,
            double[] minShapingLevel,
            double[][] maxShapingLevel,
            SessionDataWrapper sessionDataWrapper,
            TinnitusInstrumentConstants hiConstants,
            ref int loopIterationCounter)
        {
            var shapingLevelWasAdjusted = new bool[programs.Length];

            var stdFreqs = hiConstants.GetStandardFrequencies();
            // Both overall levels are computed from one joint simulation of all programs per
            // limit, so lowering one program can change the others' levels in the next pass.
            double[] awFreeField = GetAWeightedOverallLevelFreeFieldInternal(shapingLevels, sessionDataWrapper, hiConstants, stdFreqs, programs);
            double[] ovl2cc = GetOverallLevel2ccInternal(shapingLevels, sessionDataWrapper, stdFreqs, programs);

            for (int i = 0; i < programs.Length; i++)
            {
                // The limits are 90 dB for the A-weighted free-field level and 103 dB for the 2cc
                // coupler level; a positive difference is the excess.
                double levelLimitExceededFreeField = awFreeField[i] - 90;
                double levelLimitExceeded2ccImpl = ovl2cc[i] - 103;
                // Only a positive excess counts; a level exactly at a limit is left as is.
                shapingLevelWasAdjusted[i] = levelLimitExceeded2ccImpl > 0 || levelLimitExceededFreeField > 0;

                if (shapingLevelWasAdjusted[i])
                {
                    // Adjust current tinnitus level reducing by the greater of the overall level limit exceptions
                    var maxLevelLimitExceeded = Math.Max(levelLimitExceededFreeField, levelLimitExceeded2ccImpl);
                    // The whole curve drops by the larger excess so both limits are met at once.
                    // E.g. 93 dB free field and 104 dB 2cc give excesses of 3 and 1, so every band
                    // drops 3 dB.
                    shapingLevels[i].AddInPlace(-maxLevelLimitExceeded);
                }

                // Rounding runs for every program in every pass, even ones not lowered, so all
                // stay on whole-dB steps from their originals.
                RoundTrimmerGainAndLimit(shapingLevels[i], originalShapingLevels[i], minShapingLevel, maxShapingLevel[i]);
            }

            // We verify again if the levels are legal until no changes are made
            if (shapingLevelWasAdjusted.Any(x => x))
            {
                loopIterationCounter++;
                // Recursion ends only when a pass lowers no program; each pass at least strips a
                // positive excess from what was measured.
                ApplyLimits(shapingLevels, programs, originalShapingLevels, minShapingLevel, maxShapingLevel, sessionDataWrapper, hiConstants, ref loopIterationCounter);
            }

            return shapingLevelWasAdjusted;
        }

        /// <summary>
        /// Single-program form of the loop. When lowering is not allowed, the first excess restores
        /// the original level and returns true without rounding or further passes.
        /// </summary>
        private bool ApplyLimits(double[] shapingLevel, double[] original, double[] minShapingLevel, double[] maxShapingLevel, SessionDataWrapper sessionDataWrapper, TinnitusInstrumentConstants hiConstants, ref int loopIterationCounter, bool decreaseWhenRegulatoryLimitExceeded = true)
        {
            var stdFreqs = hiConstants.GetStandardFrequencies();
            // Passing false means the requested level is simulated as given, not raised to the
            // volume-control maximum.
            double awFreeField = GetAWeightedOverallLevelFreeFieldInternal(shapingLevel, sessionDataWrapper, hiConstants, stdFreqs, false);
            double ovl2cc = GetOverallLevel2ccInternal(shapingLevel, sessionDataWrapper, stdFreqs, false);

            double levelLimitExceededFreeField = awFreeField - 90;
            double levelLimitExceeded2ccImpl = ovl2cc - 103;
            var shapingLevelWasAdjusted = levelLimitExceeded2ccImpl > 0 || levelLimitExceededFreeField > 0;

            if (shapingLevelWasAdjusted)
            {
                if (decreaseWhenRegulatoryLimitExceeded)
                {
                    // Adjust current tinnitus level reducing by the greater of the overall level limit exceptions
                    var maxLevelLimitExceeded = Math.Max(levelLimitExceededFreeField, levelLimitExceeded2ccImpl);
                    shapingLevel.AddInPlace(-maxLevelLimitExceeded);
                }
                else
                {
                    // Overwrites the clamped and smoothed level with the caller's original, so the
                    // caller gets back exactly what it passed in.
                    Array.Copy(original, shapingLevel, shapingLevel.Length);
                    return true;
                }
            }

            // Reached whenever no restore happened: after a reduction, or when no limit was
            // exceeded and the level is only rounded and clamped.
            RoundTrimmerGainAndLimit(shapingLevel, original, minShapingLevel, maxShapingLevel);

            // We verify again if the levels are legal until no changes are made
            if (shapingLevelWasAdjusted)
            {
                loopIterationCounter++;
                // The recursive call uses the default, so later passes always lower the level and
                // never restore it.
                ApplyLimits(shapingLevel, original, minShapingLevel, maxShapingLevel, sessionDataWrapper, hiConstants, ref loopIterationCounter);
            }

            return shapingLevelWasAdjusted;
        }

        /// <summary>
        /// Gets the A-weighted overall level calculation in free field for the specified session.
        /// </summary>
        /// <param name="sessionDataWrapper">The session data wrapper containing the preferred VC-setting.</param>
        /// <param name="atMaxVC">True if the calculation should be done with the VolumeControlMaxLimitGlobal.</param>
        /// <returns>The value of the A-weighted overallLevel calculation in free field in dB SPL</returns>
        public double GetAWeightedOverallLevelFreeField(SessionDataWrapper sessionDataWrapper, bool atMaxVC)
        {
            var hiConstants = new TinnitusInstrumentConstants(sessionDataWrapper.Instrument, this.constants);
            var stdFreqs = hiConstants.GetStandardFrequencies();
            // A null request with atMaxVC false simulates the level stored in the session; with
            // atMaxVC true it simulates the stored level raised as in GetHiOutput711.
            return GetAWeightedOverallLevelFreeFieldInternal((double[])null, sessionDataWrapper, hiConstants, stdFreqs, atMaxVC);
        }

        /// <summary>
        /// Gets the OverallLevel2cc calculation for the specified session.
        /// </summary>
        /// <param name="sessionDataWrapper">The session data wrapper containing the preferred VC-setting.</param>
        /// <param name="atMaxVC">True if the calculation should be done with the VolumeControlMaxLimitGlobal.</param>
        /// <returns>The value of the OverallLevel2cc calculation in dB SPL</returns>
        public double GetOverallLevel2cc(SessionDataWrapper sessionDataWrapper, bool atMaxVC)
        {
            var hiConstants = new TinnitusInstrumentConstants(sessionDataWrapper.Instrument, this.constants);
            var stdFreqs = hiConstants.GetStandardFrequencies();
            return GetOverallLevel2ccInternal((double[])null, sessionDataWrapper, stdFreqs, atMaxVC);
        }

        /// <summary>
        /// Gets the lowest possible overall level for the specified session's actual shaping level.
        /// </summary>
        /// <param name="sessionData">The session data. The shaping level stored in this session data is used.</param>
        /// <returns>the value of the overall level calculation in dB SPL assuming that the corrector clamps to the shaping level</returns>
        public double GetLowestOverallLevel(SessionDataWrapper sessionData)
        {
            var hiConstants = new TinnitusInstrumentConstants(sessionData.Instrument, this.constants);
            var stdFreqs = hiConstants.GetStandardFrequencies();
            // The tolerance curve is the quietest level the corrector can reach.
            var minShapingLevel = TinnitusCommonAlgorithms.CalculateMinimumLevelValues(
                stdFreqs,
                hiConstants.GetFitCrossoverFrequencies(),
                hiConstants.GetStandardBandwidthCorrection());

            // Throws rather than returning a value when the session holds no stored shaping level.
            VectorDoubleProdRegs currentShapingLevelPR = sessionData.FindVectorDoubleProdRegs("TinnitusSound", "ShapingLevel");
            if (currentShapingLevelPR == null)
            {
                throw new ArgumentException("Shaping level prodRegs not found!", nameof(sessionData));
            }

            // Align the frequencies bands in case the band width is different
            AlignMinimumShapingLevel(minShapingLevel, currentShapingLevelPR.Value);
            return GetAWeightedOverallLevelFreeFieldInternal(minShapingLevel, sessionData, hiConstants, stdFreqs, atMaxVC: false);
        }

        /// <summary>
        /// Moves each minimum up so it lies a whole number of dB below the current level. E.g.
        /// current 20.4 and minimum 15.0: floor(5.4) is 5, so the minimum becomes 15.4. The result
        /// is never below the original minimum.
        /// </summary>
        private static void AlignMinimumShapingLevel(double[] minShapingLevel, double[] currentShapingLevel)
        {
            // The current level must have at least as many bands as the minimum curve.
            int numBands = minShapingLevel.Length;
            for (int i = 0; i < numBands; i++)
            {
                double fitShapingLevel = currentShapingLevel[i];

                // Align the frequencies bands in case the the bandwidth is different
                minShapingLevel[i] = fitShapingLevel - Math.Floor(fitShapingLevel - minShapingLevel[i]);
            }
        }

        private double GetAWeightedOverallLevelFreeFieldInternal(double[] requestedShapingLevel, SessionDataWrapper sessionDataWrapper, TinnitusInstrumentConstants hiConstants, double[] stdFrequencies, bool atMaxVC)
        {
            var aWeighting = hiConstants.GetAWeighting();
            var hiOutput711 = GetHiOutput711(sessionDataWrapper, requestedShapingLevel, atMaxVC);
            return CalculateOverallLevelFreeField(sessionDataWrapper, hiOutput711, aWeighting, stdFrequencies);
        }

        /// <summary>
        /// Sets the wrapper's program slot in turn, so after the call it is left on the last
        /// program.
        /// </summary>
        private double[] GetAWeightedOverallLevelFreeFieldInternal(double[][] requestedShapingLevels, SessionDataWrapper sessionDataWrapper, TinnitusInstrumentConstants hiConstants, double[] stdFrequencies, ProgramSlot[] programs)
        {
            var hiOutput711 = GetHiOutput711(sessionDataWrapper, requestedShapingLevels, programs);
            var aWeighting = hiConstants.GetAWeighting();
            var results = new double[programs.Length];
            for (int i = 0; i < programs.Length; i++)
            {
                // The per-program calculation reads session values through the wrapper, so the
                // slot must match before each call.
                sessionDataWrapper.ProgramSlot = programs[i];
                results[i] = CalculateOverallLevelFreeField(sessionDataWrapper, hiOutput711[i], aWeighting, stdFrequencies);
            }
            return results;
        }

        /// <summary>
        /// Calculates an  A-weighted overall level calculation in free field in dB SPL with respect to <paramref name="stdFrequencies" />.
        /// </summary>
        private double CalculateOverallLevelFreeField(SessionDataWrapper sessionDataWrapper, AcousticalSignal hiOutput711, double[] aWeighting, double[] stdFrequencies)
        {
            var patientData = sessionDataWrapper.Patient;

            RealEarData realEarData = sessionDataWrapper.RealEarData;
            if (realEarData == null)
            {
                throw new ArgumentException("No real ear data for the requested side in the client", nameof(sessionDataWrapper));
            }

            SimulationEnvironment calculationEnvironment = GetCalculationEnvironment(sessionDataWrapper, SimulationEnvironmentType.EarMold);
            // The simulated signal carries the tinnitus simulation's environment; like the 2cc
            // calculation, it is marked as ear mold so the conversion in that environment accepts it.
            hiOutput711.EnvironmentType = SimulationEnvironmentType.EarMold;

            //Standard 711 response -> Hi output -> Ear output in ear mold
            var earMoldOutput = acousticalTransformation.ConvertOutput(
                    calculationEnvironment,
                    patientData,
                    new InputSignal[1] { null },
                    new AcousticalSignal[1] { hiOutput711 },
                    AcousticalSignalName.HiEarOutput).Single().Values;

            var phoenixVisualModel = sessionDataWrapper.Instrument.InstrumentKey;

            // Real-ear data based on age-dependent VAC always uses the VAC+ rationale for the
            // REUG; otherwise the session rationale is used.
            var fittingRationale = realEarData != null && realEarData.DataOriginREUG == RealEarDataOrigin.BasedOnVAC_AgeDependent
                ? "FVM.FittingRationale.VACPlus"
                : sessionDataWrapper.Rationale;

            var targetIndexREUG = realEarEngine.GetREUG(
                phoenixVisualModel,
                realEarData,
                patientData.AgeInMonths,
                fittingRationale).Interpolate(stdFrequencies);

            int numBands = stdFrequencies.Length;
            var calculatedValues = new double[numBands];
            // The per-band sum below pairs output, A-weighting and REUG by index, so the output
            // must sit on exactly the standard frequencies.
            if (earMoldOutput.Frequencies.Length != numBands)
            {
                throw new InvalidOperationException("Acoustical Transformation Engine no longer calculates the output response in standard specification frequencies!");
            }

            for (int i = 0; i < numBands; i++)
            {
                calculatedValues[i] = earMoldOutput.Values[i] + aWeighting[i] - targetIndexREUG[i];
            }

            // Sum the levels over the whole standard frequency range
            return TinnitusCommonAlgorithms.SumInBands(
                stdFrequencies,
                calculatedValues,
                new double[] { stdFrequencies.First(), stdFrequencies.Last() },
                SpectrumResponseType.Spectrum,
                SpectrumResponseScale.Octave24).First();
        }

        private double GetOverallLevel2ccInternal(double[] requestedShapingLevel, SessionDataWrapper sessionDataWrapper, double[] stdFrequencies, bool atMaxVC)
        {
            var hiOutput711 = GetHiOutput711(sessionDataWrapper, requestedShapingLevel, atMaxVC);
            return CalculateOverallLevel2cc(sessionDataWrapper, hiOutput711, stdFrequencies);
        }

        private double[] GetOverallLevel2ccInternal(double[][] requestedShapingLevels, SessionDataWrapper sessionDataWrapper, double[] stdFrequencies, ProgramSlot[] programs)
        {
            var hiOutput711 = GetHiOutput711(sessionDataWrapper, requestedShapingLevels, programs);
            var results = new double[programs.Length];
            for (int i = 0; i < programs.Length; i++)
            {
                // Same slot switching as the free-field variant; the slot is left on the last
                // program.
                sessionDataWrapper.ProgramSlot = programs[i];
                results[i] = CalculateOverallLevel2cc(sessionDataWrapper, hiOutput711[i], stdFrequencies);
            }
            return results;
        }

        /// <summary>
        /// Calculates an OverallLevel 2cc in dB SPL with respect to <paramref name="stdFrequencies" />.
        /// </summary>
        private double CalculateOverallLevel2cc(SessionDataWrapper sessionDataWrapper, AcousticalSignal hiOutput711, double[] stdFrequencies)
        {
            var patientData = sessionDataWrapper.Patient;
            SimulationEnvironment calculationEnvironment = GetCalculationEnvironment(sessionDataWrapper, SimulationEnvironmentType.Coupler2cc);
            // Sets the environment type on the signal passed in, so the caller's signal stays
            // marked as 2cc afterwards.
            hiOutput711.EnvironmentType = SimulationEnvironmentType.Coupler2cc;

            //Standard 711 response -> Hi output -> Ear output 2cc
            var earOutput2cc = acousticalTransformation.ConvertOutput(
                    calculationEnvironment,
                    patientData,
                    new InputSignal[1] { null },
                    new AcousticalSignal[1] { hiOutput711 },
                    AcousticalSignalName.EarOutput2cc).Single().Values;

            // Sum the levels over the whole standard frequency range
            return TinnitusCommonAlgorithms.SumInBands(
                stdFrequencies,
                earOutput2cc.Values,
                new double[] { stdFrequencies.First(), stdFrequencies.Last() },
                SpectrumResponseType.Spectrum,
                SpectrumResponseScale.Octave24).First();
        }

        /// <summary>
        /// The vent flag defaults to open; every caller in this class uses the default.
        /// </summary>
        private static SimulationEnvironment GetCalculationEnvironment(SessionDataWrapper sessionDataWrapper, SimulationEnvironmentType envType, bool closedVent = false)
        {
            var calculationEnvironment = new SimulationEnvironment()
            {
                EnvironmentType = envType,
                TemporaryClosedVent = closedVent,
                AcousticsVerified = sessionDataWrapper.Instrument.AcousticsVerified,
                FittingRationaleName = sessionDataWrapper.Rationale,
                InstrumentKey = sessionDataWrapper.Instrument.InstrumentKey,
                Side = sessionDataWrapper.Side
            };
            return calculationEnvironment;
        }

        private AcousticalSignal GetHiOutput711(SessionDataWrapper sessionDataWrapper, double[] requestedShapingLevel, bool atMaxVC)
        {
            AcousticalSignal hiOutput711 = null;
            // Both stored values are required whenever a level is requested or the maximum volume
            // control is asked for, even if only one is then used.
            if (requestedShapingLevel != null || atMaxVC)
            {
                VectorDoubleProdRegs shapingLevelPRs = sessionDataWrapper.FindVectorDoubleProdRegs("TinnitusSound", "ShapingLevel");
                DoubleProdRegs volumeControlMaxLimitLocalPR = sessionDataWrapper.FindDoubleProdRegs("TinnitusVolume", "VolumeControlMaxLimitLocal");

                if (shapingLevelPRs == null || volumeControlMaxLimitLocalPR == null)
                {
                    throw new ArgumentException("Required Tinnitus prodRegs not found", nameof(sessionDataWrapper));
                }

                if (requestedShapingLevel != null)
                {
                    // If shaping level was requested use it
                    hiOutput711 = sessionDataWrapper.SimulateTinnitus(requestedShapingLevel, simulator);
                }
                else
                {
                    // Raise the current shaping level by 50% of the local volume control max limit
                    var result = shapingLevelPRs.Value;
                    // The raise is 1.5 times the local volume-control maximum limit, added to
                    // every band. E.g. a limit of 10 dB raises each band by 15 dB.
                    var overRatioIncrementInDb = volumeControlMaxLimitLocalPR.Value * 1.5;
                    var length = result.Length;
                    var shapingLevel = new double[length];
                    for (int i = 0; i < length; i++)
                    {
                        shapingLevel[i] = result[i] + overRatioIncrementInDb;
                    }

                    hiOutput711 = sessionDataWrapper.SimulateTinnitus(shapingLevel, simulator);
                }
            }
            else
            {
                // With no request and no maximum volume control, the session's current settings
                // are simulated.
                hiOutput711 = sessionDataWrapper.SimulateTinnitus(simulator);
            }
            return hiOutput711;
        }

        private AcousticalSignal[] GetHiOutput711(SessionDataWrapper sessionDataWrapper, double[][] requestedShapingLevels, ProgramSlot[] programs)
        {
            // A null request simulates each program's stored settings instead of the requested
            // levels.
            return requestedShapingLevels == null ? sessionDataWrapper.SimulateTinnitus(simulator, programs) : sessionDataWrapper.SimulateTinnitus(requestedShapingLevels, simulator, programs);
        }

        /// <summary>
        /// Ensure that all shaping levels does not use any non-Volume Controllable parameters
        /// This means that shaping levels cannot be freely modified by the audiologist
        /// </summary>
        /// <param name="shapingLevel">The shaping levels that needs to be rounded</param>
        /// <param name="prescriptionVector">The original prescription vector. Each pre-prescription will be rounded against this vector.</param>
        /// <param name="minShapingLevel">The minimum tinnitus sound values calculated over the haxc tolerance curve</param>
        /// <param name="maxShapingLevel">The maximum tinnitus sound values calculated over the haxc tolerance curve</param>
        private static void RoundTrimmerGainAndLimit(double[] shapingLevel, double[] prescriptionVector, double[] minShapingLevel, double[] maxShapingLevel)
        {
            int numBands = shapingLevel.Length;

            for (int i = 0; i < numBands; i++)
            {
                double fitPrescriptionVector = prescriptionVector[i];

                double minShapingLevelTrimmerRemoved = minShapingLevel[i];
                double maxShapingLevelTrimmerRemoved = maxShapingLevel[i];

                // Prepare to round the specific value
                var valueToBeRounded = shapingLevel[i];

                // The upper bound is checked first, so a band where the maximum is below the
                // minimum takes the maximum.
                if (valueToBeRounded > maxShapingLevelTrimmerRemoved)
                {
                    valueToBeRounded = maxShapingLevelTrimmerRemoved;
                }
                else if (valueToBeRounded < minShapingLevelTrimmerRemoved)
                {
                    valueToBeRounded = minShapingLevelTrimmerRemoved;
                }

                // E.g. prescription 10.3 and a clamped value of 12.8: the offset 2.5 rounds to 3,
                // giving 13.3.
                var trimmerValue = Math.Round(valueToBeRounded - fitPrescriptionVector, MidpointRounding.AwayFromZero);
                double valueToSet = fitPrescriptionVector + trimmerValue;

                // Since the regulatory center is clamped to zero when close to zero decrement one step to ensure lowest level below regulatory limits
                if (valueToSet > valueToBeRounded)
                {
                    valueToSet--;
                }

                // Make sure that rounding and clamping are not interfering each other.
                if (valueToSet > maxShapingLevelTrimmerRemoved)
                {
                    shapingLevel[i] = valueToSet - 1;
                }
                else if (valueToSet < minShapingLevelTrimmerRemoved)
                {
                    shapingLevel[i] = valueToSet + 1;
                }
                else
                {
                    shapingLevel[i] = valueToSet;
                }
            }
        }

        /// <summary>
        /// Adjust shaping levels between regulatory and physical limits
        /// </summary>
        /// <param name="shapingLevel">The shaping level that threshold needs to be calculated</param>
        /// <param name="minShapingLevel">Minimum tinnitus sound based on the haxc tolerance curve</param>
        /// <param name="maxShapingLevel">Maximum tinnitus sound based on the haxc tolerance curve</param>
        private static void AdjustShapingLevelToLimits(double[] shapingLevel, double[] minShapingLevel, double[] maxShapingLevel)
        {
            int numBands = shapingLevel.Length;
            for (int i = 0; i < numBands; i++)
            {
                double crtShapLev = shapingLevel[i];
                if (crtShapLev < minShapingLevel[i])
                {
                    shapingLevel[i] = minShapingLevel[i];
                }
                else if (crtShapLev > maxShapingLevel[i])
                {
                    shapingLevel[i] = maxShapingLevel[i];
                }
            }
        }
    }
}
