/*
 * Builds the curves shown on auto-fit graphs (unaided, aided insertion-gain, aided speechmapping
 * and REM targets) from spectra cached in the session's temporary binaural data, and clears REAG
 * correction data from the patient record. Each public curve getter first fetches the cached
 * AutoFitGraphData through GetTemporaryAutoFitGraphData, which stores a fresh empty instance when
 * none is cached. It then filters the spectra by side, spectrum type, input or output role and
 * level, and wraps each match in an AutoFitCurve through the Create helpers. Aided curves pass
 * their spectra through PostProcessingCurve, which chooses interpolation or smoothing by comparing
 * spectrum length with a threshold from SmoothingCalculator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
// using Galmeria.Phoenix.BusinessLogic.AutoFitEngineInterface;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Core;
// using Galmeria.Phoenix.Infrastructure.ApplicationInterface;
using Galmeria.Phoenix.BusinessLogic;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore;
// using Galmeria.Phoenix.BusinessLogic.TrimmerEngineInterface;
// using Galmeria.Phoenix.Functional.Language;
using AutoFitAidedCurveType = Galmeria.Phoenix.BusinessLogic.AutoFitEngine.AutoFitAidedCurveType;
using AutoFitCurveDefinition = Galmeria.Phoenix.BusinessLogic.AutoFitEngine.AutoFitCurveDefinition;

namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine
{
    /// <summary>
    /// Exported as IAutoFitEngine with IsSingleton set; the instance keeps no per-session state,
    /// because everything session-specific is read from the SessionData passed to each call.
    /// </summary>
    [Export(typeof(IAutoFitEngine), IsSingleton = true)]
    internal class AutoFitEngineImplementation : IAutoFitEngine, ILoggable
    {
        /// <summary>
        /// Resolved only when GetTubeCalibration first reads Value, so building the engine does not
        /// build the calibration core.
        /// </summary>
        private readonly Lazy<ICalibrationCore> calibrationCore;
        /// <summary>
        /// Wrapped in Lazy and read through the Constants property, so the model is created on
        /// first access only.
        /// </summary>
        private readonly Lazy<IQueryConstantsModel> constants;

        [ImportingConstructor]
        public AutoFitEngineImplementation(Lazy<ICalibrationCore> calibrationCore, Lazy<IQueryConstantsModel> constants, [Instance(IsOptional = true)] ILogging<AutoFitEngineImplementation> logging = null)
        {
            this.calibrationCore = calibrationCore;
            this.constants = constants;
            Logging = logging;
        }

        public ILogging Logging { get; private set; }

        /// <summary>
        /// Recomputed on every access rather than cached; spectra with this many values or fewer
        /// count as short in PostProcessingCurve.
        /// </summary>
        private int spectrumLengthThresholdForSmoothing
        {
            get { return SmoothingCalculator.SpectrumLengthThresholdForSmoothing(); }
        }

        private IQueryConstantsModel Constants { get { return constants.Value; } }

        /// <summary>
        /// Pure pass-through; the first call here forces the lazy calibration core to be created.
        /// </summary>
        public AcousticalSignal GetTubeCalibration(SessionData sessionData, StrictSide side)
        {
            return calibrationCore.Value.GetTubeCalibration(sessionData, side);
        }

        /// <summary>
        /// Prefers the measured unaided output spectrum for the side. Without one it falls back to
        /// the patient's measured REUG, which comes back as a gain curve in RemGain rather than an
        /// SPL curve in RemOutput. It returns null when neither exists.
        /// </summary>
        public AutoFitCurve GetUnaidedCurve(SessionData sessionData, StrictSide side)
        {
            AutoFitGraphData autoFitGraphData = GetTemporaryAutoFitGraphData(sessionData);
            if (autoFitGraphData == null)
            {
                this.Log().Error(nameof(GetUnaidedCurve) + ": There is no AutoFit graph data");
                return null;
            }

            // Only the first unaided output for the side is used; if Unaided is null the
            // null-conditional operator makes the whole chain null.
            AutoFitSpectrum speechmappingOutput = autoFitGraphData.Unaided?.OfSide(side).Output().FirstOrDefault();

            if (speechmappingOutput == null || speechmappingOutput.Spectrum.IsEmpty() == true)
            {
                // Fallback path: a missing RealEarData or a missing entry for this side also
                // yields null and ends in the Info log below.
                Spectrum measuredReug = sessionData.ClientData.ClinicalPatient.RealEarData?.Value(side)?.MeasuredREUG;
                if (measuredReug == null || measuredReug.IsEmpty())
                {
                    this.Log().Info(nameof(GetUnaidedCurve) + ": There is no unaided curve");
                    return null;
                }

                // This curve has RemGain set and RemOutput unset, so consumers must check which
                // member is filled; it is returned without the spectrum logging used on the main
                // path.
                AutoFitCurve unaidedCurve2 = CreateAutoFitRemGainUnaidedCurve(measuredReug);
                return unaidedCurve2;
            }            

            // The input spectrum is optional; when it is missing or empty,
            // CreateAutoFitUnaidedCurve leaves RemInput null.
            AutoFitSpectrum reagUnaidedInput = autoFitGraphData.Unaided?.OfSide(side).Input().FirstOrDefault();
            AutoFitCurve unaidedCurve = CreateAutoFitUnaidedCurve(speechmappingOutput.Spectrum, reagUnaidedInput?.Spectrum);

            AutoFitEngineLoggingHelper.LogAutoFitCurveSpectrum(this.Log(), nameof(GetUnaidedCurve), new AutoFitCurve[] { unaidedCurve }, side);
            return unaidedCurve;
        }

        /// <summary>
        /// Same lookup as GetUnaidedCurve but with no REUG fallback: a missing or empty unaided
        /// output returns null without logging. Its log messages carry the GetUnaidedCurve name.
        /// </summary>
        public AutoFitCurve GetSessionUnaidedCurve(SessionData sessionData, StrictSide side)
        {
            AutoFitGraphData autoFitGraphData = GetTemporaryAutoFitGraphData(sessionData);
            if (autoFitGraphData == null)
            {
                this.Log().Error(nameof(GetUnaidedCurve) + ": There is no AutoFit graph data");
                return null;
            }

            var speechmappingOutput = autoFitGraphData.Unaided?.OfSide(side).Output().FirstOrDefault();

            if (speechmappingOutput == null || speechmappingOutput.Spectrum.IsEmpty() == true)
            {
                return null;
            }

            var reagUnaidedInput = autoFitGraphData.Unaided?.OfSide(side).Input().FirstOrDefault();
            AutoFitCurve unaidedCurve = CreateAutoFitUnaidedCurve(speechmappingOutput.Spectrum, reagUnaidedInput?.Spectrum);

            AutoFitEngineLoggingHelper.LogAutoFitCurveSpectrum(this.Log(), nameof(GetUnaidedCurve), new AutoFitCurve[] { unaidedCurve }, side);
            return unaidedCurve;
        }

        /// <summary>
        /// Builds insertion-gain curves for the requested side and input levels from one of three
        /// measurement sets, chosen by the curve type. Types without a case leave the list empty,
        /// so the method returns null.
        /// </summary>
        public AutoFitCurve[] GetAidedInsertionGainCurves(SessionData sessionData, AutoFitCurveDefinition autoFitCurveDefinition)
        {
            AutoFitGraphData autoFitGraphData = GetTemporaryAutoFitGraphData(sessionData);
            if (autoFitGraphData == null)
            {
                this.Log().Error("GetAidedCurve: There is no AutoFit graph data");
                return null;
            }

            // ToArray runs each lazy GetAidedForInsertionGain iterator once, so the generator
            // below walks a fixed array of paired input and output spectra.
            var beforeAdjustments = GetAidedForInsertionGain(autoFitGraphData.BeforeAdjustment, autoFitCurveDefinition.Side, autoFitCurveDefinition.InputLevels).ToArray();
            var afterAdjustments = GetAidedForInsertionGain(autoFitGraphData.AfterAdjustment, autoFitCurveDefinition.Side, autoFitCurveDefinition.InputLevels).ToArray();
            var manualMeasurements = GetAidedForInsertionGain(autoFitGraphData.Manual, autoFitCurveDefinition.Side, autoFitCurveDefinition.InputLevels).ToArray();

            var validPatientCurves = new List<AutoFitCurve>();

            switch (autoFitCurveDefinition.AutoFitAidedCurveType)
            {
                // The response the automatic adjustment corrects is the one measured before it.
                case AutoFitAidedCurveType.Response:
                case AutoFitAidedCurveType.BeforeAdjustment:
                    validPatientCurves.AddRange(GenerateAidedInsertionGainCurves(beforeAdjustments, autoFitCurveDefinition));
                    break;
                case AutoFitAidedCurveType.AfterAdjustment:
                    validPatientCurves.AddRange(GenerateAidedInsertionGainCurves(afterAdjustments, autoFitCurveDefinition));
                    break;
                case AutoFitAidedCurveType.Manual:
                    validPatientCurves.AddRange(GenerateAidedInsertionGainCurves(manualMeasurements, autoFitCurveDefinition));
                    break;
            }

            AutoFitEngineLoggingHelper.LogAutoFitCurvePoints(this.Log(), nameof(GetAidedInsertionGainCurves), validPatientCurves, autoFitCurveDefinition.Side);

            // An empty result is reported as null, not as an empty array.
            return validPatientCurves.Count == 0 ? null : validPatientCurves.ToArray();
        }

        /// <summary>
        /// Each supported curve type maps to one collection (before or after adjustment) and one
        /// spectrum type; any other type returns null before logging.
        /// </summary>
        public AutoFitCurve[] GetAidedSpeechmappingCurves(SessionData sessionData, AutoFitCurveDefinition autoFitCurveDefinition)
        {
            AutoFitGraphData autoFitGraphData = GetTemporaryAutoFitGraphData(sessionData);
            if (autoFitGraphData == null)
            {
                this.Log().Error(nameof(GetAidedSpeechmappingCurves) + ": There is no AutoFit graph data");
                return null;
            }

            // Either collection may be null. GenerateAidedSpeechmappingCurves tolerates this
            // through its null-conditional lookups and then yields no curves.
            var beforeAdjustmentCollection = autoFitGraphData.BeforeAdjustment;
            var afterAdjustmentCollection = autoFitGraphData.AfterAdjustment;

            var validPatientCurves = new List<AutoFitCurve>();

            switch (autoFitCurveDefinition.AutoFitAidedCurveType)
            {
                case AutoFitAidedCurveType.SpeechmappingBeforeAdjustmentOutputList:
                    validPatientCurves.AddRange(GenerateAidedSpeechmappingCurves(beforeAdjustmentCollection, AutoFitSpectrumType.Output, autoFitCurveDefinition));
                    break;
                case AutoFitAidedCurveType.RealTimeOutputList:
                    validPatientCurves.AddRange(GenerateAidedSpeechmappingCurves(beforeAdjustmentCollection, AutoFitSpectrumType.RealTimeOutput, autoFitCurveDefinition));
                    break;
                case AutoFitAidedCurveType.AidedReagOutputList:
                    validPatientCurves.AddRange(GenerateAidedSpeechmappingCurves(beforeAdjustmentCollection, AutoFitSpectrumType.RealEarAidedGain, autoFitCurveDefinition));
                    break;
                case AutoFitAidedCurveType.SpeechmappingAfterAdjustmentOutputList:
                    validPatientCurves.AddRange(GenerateAidedSpeechmappingCurves(afterAdjustmentCollection, AutoFitSpectrumType.Output, autoFitCurveDefinition));
                    break;
                case AutoFitAidedCurveType.AdjustedRealTimeOutputList:
                    validPatientCurves.AddRange(GenerateAidedSpeechmappingCurves(afterAdjustmentCollection, AutoFitSpectrumType.RealTimeOutput, autoFitCurveDefinition));
                    break;
                case AutoFitAidedCurveType.AIdedReagAfterOutputList:
                    validPatientCurves.AddRange(GenerateAidedSpeechmappingCurves(afterAdjustmentCollection, AutoFitSpectrumType.RealEarAidedGain, autoFitCurveDefinition));
                    break;
                default:
                    return null;
            }

            AutoFitEngineLoggingHelper.LogAutoFitCurvePoints(this.Log(), nameof(GetAidedSpeechmappingCurves), validPatientCurves, autoFitCurveDefinition.Side);
            return validPatientCurves.Count == 0 ? null : validPatientCurves.ToArray();
        }

        /// <summary>
        /// Unlike the aided getters, this returns an empty array rather than null when nothing is
        /// available; stimulus is matched against each target's level value.
        /// </summary>
        public AutoFitCurve[] GetRemTargets(SessionData sessionData, StrictSide side, int stimulus)
        {
            AutoFitGraphData autoFitGraphData = GetTemporaryAutoFitGraphData(sessionData);

            // GetTemporaryAutoFitGraphData supplies an instance even when nothing is cached, so in
            // practice this branch covers graph data that holds no REM targets.
            if (autoFitGraphData?.RemTargets == null)
            {
                this.Log().Error(nameof(GetRemTargets) + ": There is no AutoFit graph data");
                return Array.Empty<AutoFitCurve>();
            }

            var remTargets = GenerateRemTargets(autoFitGraphData.RemTargets, side, stimulus);

            AutoFitEngineLoggingHelper.LogAutoFitTargets(this.Log(), nameof(GetRemTargets), remTargets, side);
            return remTargets;
        }

        /// <summary>
        /// Chooses interpolation and smoothing by method and spectrum length. Because the test is
        /// &lt;=, a spectrum whose length equals the threshold takes the short path. Cosine
        /// interpolation resamples onto the standard specification frequencies, whereas
        /// InterpolateAndSmooth keeps the spectrum's own frequencies.
        /// </summary>
        public Spectrum PostProcessingCurve(Spectrum spectrum, ProcessingMethod processingMethod)
        {
            double[] standardSpecificationFrequencies = AudiologicalConstants.StandardSpecificationFrequencies;
            switch (processingMethod)
            {
                // Example: with a threshold of 12, a 9-value spectrum is cosine-interpolated onto
                // the standard grid, while a 200-value spectrum is smoothed on its own
                // frequencies.
                case ProcessingMethod.CosineInterpolationAndSmoothing:
                    if (spectrum.Values.Length <= spectrumLengthThresholdForSmoothing)
                    {
                        return SmoothingCalculator.CosineInterpolation(spectrum, standardSpecificationFrequencies);
                    }

                    return SmoothingCalculator.InterpolateAndSmooth(spectrum, spectrum.Frequencies);
                case ProcessingMethod.SmoothingIfSpectrumLengthIsAboveThreshold:
                    if (spectrum.Values.Length <= spectrumLengthThresholdForSmoothing)
                    {
                        // Short spectra are returned as the same instance, unchanged.
                        return spectrum;
                    }

                    return SmoothingCalculator.InterpolateAndSmooth(spectrum, spectrum.Frequencies);
                case ProcessingMethod.InterpolateAndSmooth:
                    // Smoothing always
                    return SmoothingCalculator.InterpolateAndSmooth(spectrum, spectrum.Frequencies);
                case ProcessingMethod.CosineInterpolationOnly:
                    return SmoothingCalculator.CosineInterpolation(spectrum, standardSpecificationFrequencies);
                // Unknown methods leave the spectrum untouched.
                default:
                    return spectrum;
            }
        }

        /// <summary>
        /// Resets the REAG results of the given side only. The print-data block and the real-ear
        /// block each run only when that side's entry exists, so either one can be cleared without
        /// the other. Spectra become null, input levels become 0 and both manual-measurement flags
        /// become false.
        /// </summary>
        public void RemoveReagCorrection(SessionData sessionData, StrictSide side)
        {
            if (sessionData.ClientData.ClinicalPatient.AutoFitPrintData?.Value(side) != null)
            {
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).REAGMeasuredHighInput = null;
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).REAGMeasuredInput = null;
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).REAGMeasuredLowInput = null;
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).REAGMeasuredHighOutput = null;
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).REAGMeasuredOutput = null;
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).REAGMeasuredLowOutput = null;
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).REAGInputLevel = 0;
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).REAGInputLevelLow = 0;
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).REAGInputLevelHigh = 0;
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).REAGManualMeasuredHighInput = null;
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).REAGManualMeasuredInput = null;
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).REAGManualMeasuredLowInput = null;
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).REAGManualMeasuredHighOutput = null;
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).REAGManualMeasuredOutput = null;
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).REAGManualMeasuredLowOutput = null;
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).REAGManualInputLevel = 0;
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).REAGManualInputLevelLow = 0;
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).REAGManualInputLevelHigh = 0;
                // The signal type is reset to Matrix rather than cleared, the same stimulus type
                // that CreateAutoFitAidedCurve records for aided inputs.
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).REAGSignalType = StimuliType.Matrix;
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).REAGTarget = null;
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).REAGTargetHigh = null;
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).REAGTargetLow = null;
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).IsManualMeasurementDone = false;
                sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side).IsManualMeasurementSelected = false;
            }

            if (sessionData.ClientData.ClinicalPatient.RealEarData?.Value(side) != null)
            {
                sessionData.ClientData.ClinicalPatient.RealEarData.Value(side).Correction = null;
                // The modification date is set to DateTime.MinValue, as DateTime cannot hold null.
                sessionData.ClientData.ClinicalPatient.RealEarData.Value(side).REAGModificationDate = DateTime.MinValue;
            }
        }

        /// <summary>
        /// For each requested input level, takes the single speechmapping spectrum of the requested
        /// type, side and level, and pairs it with the speechmapping input of that level. Levels
        /// with no output are skipped; SingleOrDefault throws if two spectra match the same side,
        /// type and level.
        /// </summary>
        private List<AutoFitCurve> GenerateAidedSpeechmappingCurves(AutoFitSpectrum[] autofitSpectrumCollection, AutoFitSpectrumType outputSpectrumType, AutoFitCurveDefinition autoFitCurveDefinition)
        {
            var validPatientCurves = new List<AutoFitCurve>();

            foreach (var inputLevel in autoFitCurveDefinition.InputLevels)
            {
                // Level values are matched as integers, and the cast truncates: a requested 65.7
                // looks up level 65.
                int intLevel = (int) inputLevel;
                // get output if exist
                var outputSpectum = autofitSpectrumCollection?.OfSide(autoFitCurveDefinition.Side).OfType(outputSpectrumType).Speechmapping().OfLevelValue(intLevel).SingleOrDefault();
                // no spectrum, no curve
                if (outputSpectum == null)
                {
                    continue;
                }

                // The input is matched by side and level only, so the same input spectrum serves
                // every output type.
                var inputSignalSpectum = autofitSpectrumCollection?.OfSide(autoFitCurveDefinition.Side).Input().OfLevelValue(intLevel).Speechmapping().SingleOrDefault();
                // The curve records the requested double level, not the truncated integer used for
                // matching.
                AutoFitCurve autoFitCurve = CreateAutoFitAidedCurve(outputSpectum?.Spectrum, inputSignalSpectum?.Spectrum, inputLevel, autoFitCurveDefinition.AutoFitAidedCurveType);

                validPatientCurves.Add(autoFitCurve);
            }
            return validPatientCurves;
        }

        /// <summary>
        /// Turns each paired measurement into a curve; a null or empty output skips that level,
        /// while a missing input only drops RemInput.
        /// </summary>
        private List<AutoFitCurve> GenerateAidedInsertionGainCurves(AidedMeasurementData[] measurementData, AutoFitCurveDefinition autoFitCurveDefinition)
        {
            var validPatientCurves = new List<AutoFitCurve>();

            foreach (var dataset in measurementData)
            {
                var outputSpectrum = dataset.Output;
                var inputSpectrum = dataset.Input;
                var inputLevel = dataset.Level;

                if (outputSpectrum == null || outputSpectrum.IsEmpty())
                {
                    continue;
                }

                AutoFitCurve autoFitCurve = CreateAutoFitAidedCurve(outputSpectrum, inputSpectrum, inputLevel, autoFitCurveDefinition.AutoFitAidedCurveType);
                validPatientCurves.Add(autoFitCurve);
            }

            return validPatientCurves;
        }

        /// <summary>
        /// Each target for the side, stimulus level and REM type becomes one curve holding only
        /// RemOutput. The spectrum is wrapped as stored, with no post-processing.
        /// </summary>
        private AutoFitCurve[] GenerateRemTargets(AutoFitSpectrum[] remTargets, StrictSide side, int stimulus)
        {
            return remTargets.OfSide(side).OfLevelValue(stimulus).OfType(AutoFitSpectrumType.Rem).Select(a => new AutoFitCurve
            {
                RemOutput = new AcousticalSignal
                {
                    EnvironmentType = SimulationEnvironmentType.Field,
                    Name = AcousticalSignalName.RemTarget,
                    Unit = AcousticalUnit.DecibelsSoundPressureLevel,
                    Values = new PhaseSpectrum(a.Spectrum),
                },
                AidedCurveType = AutoFitAidedCurveType.RemTargets
            }).ToArray();
        }

        /// <summary>
        /// Every aided curve carries the same output signal name whatever its type, so
        /// AidedCurveType is what tells them apart. Both spectra are smoothed only when longer than
        /// the threshold. The input is attached only when present and non-empty, described as a
        /// Matrix stimulus at signalLevel.
        /// </summary>
        private AutoFitCurve CreateAutoFitAidedCurve(Spectrum outputSpectrum, Spectrum inputSpectrum, double signalLevel, AutoFitAidedCurveType aidedCurveType)
        {
            return new AutoFitCurve
            {
                RemOutput = new AcousticalSignal
                {
                    EnvironmentType = SimulationEnvironmentType.Field,
                    Name = AcousticalSignalName.RealTimeOutputUsedForSpeechmapping,
                    Unit = AcousticalUnit.DecibelsSoundPressureLevel,
                    Values = new PhaseSpectrum(PostProcessingCurve(outputSpectrum, ProcessingMethod.SmoothingIfSpectrumLengthIsAboveThreshold))
                },
                RemInput = inputSpectrum != null && (!inputSpectrum.IsEmpty()) ? new InputSignal
                {
                    MainSource = InputSource.Internal,
                    MainSignal = new AcousticalSignal
                    {
                        EnvironmentType = SimulationEnvironmentType.Field,
                        Name = AcousticalSignalName.RealEarInputMainSpeechReceptionHearingAid,
                        Unit = AcousticalUnit.DecibelsSoundPressureLevel,
                        Values = new PhaseSpectrum(PostProcessingCurve(inputSpectrum, ProcessingMethod.SmoothingIfSpectrumLengthIsAboveThreshold))
                    },
                    OriginMainSignalDefinition = new SignalDefinition
                    {
                        FreeFieldAngle = FreeFieldAngle.None4,
                        StimuliType = StimuliType.Matrix,
                        Stimulus = signalLevel
                    }
                } : null,
                AidedCurveType = aidedCurveType
            };
        }

        /// <summary>
        /// Copies both spectra and applies no post-processing. The input, when present, is always
        /// labelled PinkNoise with a fixed Stimulus of 65, whatever was actually measured.
        /// </summary>
        private AutoFitCurve CreateAutoFitUnaidedCurve(Spectrum outputSpectrum, Spectrum inputSpectrum)
        {
            return new AutoFitCurve
            {
                RemOutput = new AcousticalSignal
                {
                    Values = new PhaseSpectrum(outputSpectrum.Copy()),
                    Unit = AcousticalUnit.DecibelsSoundPressureLevel,
                    EnvironmentType = SimulationEnvironmentType.Field,
                    Name = AcousticalSignalName.RealEarUnaidedMeasuredSpeechReceptionNoHeadphone
                },
                RemInput = inputSpectrum != null && (!inputSpectrum.IsEmpty()) ? new InputSignal
                {
                    MainSource = InputSource.Internal,
                    MainSignal = new AcousticalSignal
                    {
                        Values = new PhaseSpectrum(inputSpectrum.Copy()),
                        Unit = AcousticalUnit.DecibelsSoundPressureLevel,
                        EnvironmentType = SimulationEnvironmentType.Field,
                        Name = AcousticalSignalName.RealEarInputMainSpeechReceptionHearingAid
                    },
                    OriginMainSignalDefinition = new SignalDefinition
                    {
                        FreeFieldAngle = FreeFieldAngle.None4,
                        StimuliType = StimuliType.PinkNoise,
                        Stimulus = 65
                    }
                } : null,
                AidedCurveType = AutoFitAidedCurveType.Unaided
            };
        }

        /// <summary>
        /// Wraps the REUG spectrum as a linear transfer function with IsLinear set and a Linear
        /// unit, unlike the SPL output curves built elsewhere.
        /// </summary>
        private AutoFitCurve CreateAutoFitRemGainUnaidedCurve(Spectrum outputSpectrum)
        {
            return new AutoFitCurve
            {
                RemGain = new AcousticalTransferFunction
                {
                    EnvironmentType = SimulationEnvironmentType.Field,
                    InputName = AcousticalSignalName.RealEarInputMainSpeechReceptionHearingAid,
                    Unit = AcousticalUnit.Linear,
                    Values = new PhaseSpectrum(outputSpectrum.Copy()),
                    IsLinear = true,
                    Name = AcousticalTransferFunctionName.ReverseUnaidedMeasuredSpeechReception,
                    OutputName = AcousticalSignalName.RealEarUnaidedMeasuredSpeechReceptionNoHeadphone
                },
                AidedCurveType = AutoFitAidedCurveType.Unaided
            };
        }
        //aided gain
        private IEnumerable<AidedMeasurementData> GetAidedForInsertionGain(AutoFitSpectrum[] spectrums, StrictSide side, IEnumerable<double> inputLevels)
        {
            // Pairs inputs and outputs by position: the i-th input of the side goes with the i-th
            // output, so both lists must keep the same order. Differing counts yield nothing.
            // Filtering uses the output's level alone: outputs at levels 50, 65 and 80 with
            // inputLevels {65.0} yield one item built from index 1. A requested 65.5 would match
            // none, since the integer level is compared as a double.
            List<AutoFitSpectrum> inputs = spectrums != null ? (spectrums.OfSide(side).Input().InsertionGain().ToList()) : new List<AutoFitSpectrum>();
            List<AutoFitSpectrum> outputs = spectrums != null ? (spectrums.OfSide(side).Output().InsertionGain().ToList()) : new List<AutoFitSpectrum>();

            // Because this is an iterator, the count check and the filtering run only when the
            // caller enumerates the result.
            if (inputs.Count() != outputs.Count())
            {
                yield break;
            }

            for (int i = 0; i < outputs.Count(); i++)
            {
                if (inputLevels.Contains(outputs.ElementAt(i).Id.InputLevelValue))
                {
                    yield return new AidedMeasurementData(outputs.ElementAt(i).Spectrum, inputs.ElementAt(i).Spectrum, outputs.ElementAt(i).Id.InputLevelValue);
                }
            }
        }

        /// <summary>
        /// Reads the binaural temporary value under "AutoFitGraphData". A missing value, or a value
        /// of another type, is replaced by a new empty instance stored under the session id, so
        /// later calls share it. When TemporaryData is null, nothing is stored and each call gets
        /// its own empty instance.
        /// </summary>
        private static AutoFitGraphData GetTemporaryAutoFitGraphData(SessionData session)
        {
            var data = session.TemporaryData?.GetBinauralValue("AutoFitGraphData");

            if (!(data is AutoFitGraphData autoFitData))
            {
                autoFitData = new AutoFitGraphData();
                session.TemporaryData?.SetBinauralValue(autoFitData, "AutoFitGraphData", session.SessionId);
            }
            return autoFitData;
        }

        /// <summary>
        /// Carries one paired output and input spectrum from GetAidedForInsertionGain, with the
        /// integer input level read from the output's id.
        /// </summary>
        private struct AidedMeasurementData
        {
            public AidedMeasurementData(Spectrum output, Spectrum input, int level)
            {
                Output = output;
                Input = input;
                Level = level;
            }

            public Spectrum Output { get; }

            public Spectrum Input { get; }

            public int Level { get; }
        }
    }
}
