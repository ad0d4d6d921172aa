/*
 * Turns one side's measured audiograms from a patient record into processed curves: air and bone
 * conduction, sensorineural bone conduction, UCL and MCL estimates, a conductive component, and
 * severity labels. Each public getter builds an AudiogramData for the side and reads raw curves
 * through the IInSituAudiogramHandler that matches the hearing-device type. ValidateAudiogram then
 * keeps only the audiological frequency grid and clips levels to -10..130 dB. Corrected variants
 * add the real-ear engine's transducer correction and subtract an ABR correction, and the curve is
 * interpolated onto the full grid when the configuration asks for completion. Sensorineural curves
 * come from subtracting a smoothed air-bone gap index by index, so they depend on the grid layout
 * that MakeComplete produces. Missing UCL and MCL data is estimated from thresholds with fixed
 * regression formulas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.AudiologyService;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine
{
    [Export(typeof (IAudiogramProcessingEngineService), IsSingleton = true)]
    public partial class AudiogramProcessingEngineService : IAudiogramProcessingEngineService, ILoggable
    {
        /// <summary>
        /// Source of the transducer correction that GetCorrectedAC and GetCorrectedUCL add to
        /// measured thresholds.
        /// </summary>
        private readonly IRealEarEngine realEarEngine;
        /// <summary>
        /// Only GetUCLestimationBasedOnNormalHearing queries this constants model. The public
        /// getters have a parameter also named configuration, so inside them that name means the
        /// per-call AudiogramProcessingConfiguration, not this field.
        /// </summary>
        private readonly Syrora.MpConfig.IQueryConstantsModel configuration;
        private readonly IAudiogramCategorization audiogramCategorization;
        /// <summary>
        /// GetInSituAudiogramHandler matches these by HearingDeviceType and takes the first match.
        /// </summary>
        private readonly IInSituAudiogramHandler[] inSituAudiogramHandlers;
        /// <summary>
        /// Optional. When no logger is injected this field stays null and Logging returns null.
        /// </summary>
        private readonly Lazy<ILogging<AudiogramProcessingEngineService>> logging;
        /// <summary>
        /// Target grid for validation, completion, air-bone gap and zero curves. Every index-paired
        /// operation in this class assumes arrays laid out on this grid.
        /// </summary>
        private readonly Double[] audiologicalFrequencies;
        /// <summary>
        /// Bounds in dB applied by ValidateAudiogram. For example, a measured 135 dB becomes 130
        /// and -15 becomes -10.
        /// </summary>
        private const Double AudiogramLowLimit = -10;
        private const Double AudiogramHighLimit = 130;

        public ILogging Logging
        {
            // The null-conditional avoids a throw when no logger was supplied. Lazy creates the
            // logger on the first read of Value.
            get { return logging?.Value; }
        }

        /// <summary>
        /// The attribute exports the class as a singleton. The logger parameter may be absent and
        /// then defaults to null.
        /// </summary>
        [ImportingConstructor]
        public AudiogramProcessingEngineService(
            IRealEarEngine realEarEngine,
            Syrora.MpConfig.IQueryConstantsModel configuration,
            IAudiogramCategorization audiogramCategorization,
            IInSituAudiogramHandler[] inSituAudiogramHandlers,
            [Instance(IsOptional = true)] Lazy<ILogging<AudiogramProcessingEngineService>> logging = null)
        {
            this.realEarEngine = realEarEngine;
            this.configuration = configuration;
            this.audiogramCategorization = audiogramCategorization;
            this.inSituAudiogramHandlers = inSituAudiogramHandlers;
            this.logging = logging;

            // Spectra built in this class assign this same array to their Frequencies, so it must
            // not be modified through any of them.
            audiologicalFrequencies = AudiologicalConstants.AudFrequencies;
        }

        /// <summary>
        /// Returns the raw AC, BC and UCL for one side after validation only, with no transducer or
        /// ABR correction. A missing measured set is passed on as null, and ValidateAudiogram turns
        /// that into a new empty Audiogram.
        /// </summary>
        public AudiogramSet GetMeasuredValidatedAudiograms(ClinicalPatientData clinicalPatient, StrictSide side)
        {
            var measuredAudiograms = clinicalPatient.MeasuredAudiograms?.Value(side);
            var acAudiogram = ValidateAudiogram(measuredAudiograms?.ACAudiogram);
            var bcAudiogram = ValidateAudiogram(measuredAudiograms?.BCAudiogram);
            var uclAudiogram = ValidateAudiogram(measuredAudiograms?.UCLAudiogram);
            return new AudiogramSet { ACAudiogram = acAudiogram, BCAudiogram = bcAudiogram, UCLAudiogram = uclAudiogram };
        }

        /// <summary>
        /// Computes the spectrum corrected AC audiogram for hearing loss, transducer correction, and ABR correction. The presence of an in-situ audiogram may override the AC audiogram used.
        /// </summary>
        public Audiogram GetAC(HipcConfiguration hipcConfiguration, ClinicalPatientData clinicalPatient, string rationaleName, StrictSide side, AudiogramProcessingConfiguration configuration = null)
        {
            // AudiogramData gets the raw parameter, while config below is the normalised instance
            // with default measurement tags. A null argument therefore still gets defaults where
            // config is used.
            var audiogramData = new AudiogramData(clinicalPatient, side, configuration);
            var audiometry = GetAudiometry(clinicalPatient);
            var realEarData = GetRealEarData(clinicalPatient, side);
            var config = GetConfiguration(configuration);
            var ageInMonths = clinicalPatient.AgeInMonths;
            var gender = clinicalPatient.Gender;
            // This is null unless the audiometry is automatic and graphical. Downstream code skips
            // the ABR subtraction when it is null.
            var abrCorrection = GetABRCorrection(hipcConfiguration, audiometry, clinicalPatient.ABRCorrections);
            // ABR-only mode skips the transducer correction and completion: it copies the stored
            // normal AC and subtracts only the ABR correction. If an in-situ audiogram is in use,
            // this shortcut is disabled and the call goes through GetCorrectedAC instead.
            if (config.HasApplyOnlyABRCorrectionAttribute() && UseInSituAudiogram(audiogramData, config) == false)
            {
                return ApplyABRCorrection(abrCorrection, GetNormalACAudiogram(audiogramData));
            }
            // If no valid AC or BC survives, this returns an all-zero curve on the grid rather
            // than an empty one.
            var acProcessed = GetCorrectedAC(hipcConfiguration, audiogramData, audiometry, realEarData, ageInMonths, gender, rationaleName, abrCorrection, config);

            // Without the completion flag, the curve is returned uninterpolated and nothing is
            // logged.
            if (!config.HasMakeAudiogramComplete())
                return acProcessed;
            if (acProcessed.IsEmpty())
                return acProcessed;

            // Interpolates onto audiologicalFrequencies so callers get one value per grid
            // frequency.
            var completeProcessedAudiogram = MakeComplete(acProcessed);

            LogSpectrum(completeProcessedAudiogram, $"{nameof(GetAC)} ({side})");

            return completeProcessedAudiogram;
        }

        /// <summary>
        /// Bone-conduction counterpart of GetAC. BC gets only the ABR correction, never a
        /// transducer correction, and here the ABR-only shortcut applies even when an in-situ
        /// audiogram is in use.
        /// </summary>
        public Audiogram GetBC(HipcConfiguration hipcConfiguration, ClinicalPatientData clinicalPatient, string rationaleName, StrictSide side, AudiogramProcessingConfiguration configuration = null)
        {
            var audiogramData = new AudiogramData(clinicalPatient, side, configuration);
            var audiometry = GetAudiometry(clinicalPatient);
            var abrCorrection = GetABRCorrection(hipcConfiguration, audiometry, clinicalPatient.ABRCorrections);
            var config = GetConfiguration(configuration);
            if (config.HasApplyOnlyABRCorrectionAttribute())
            {
                // ApplyABRCorrection returns the stored normal BC as is when it is null or empty,
                // and otherwise subtracts the correction from its Copy().
                return ApplyABRCorrection(abrCorrection, audiogramData.NormalAudiograms.BCAudiogram);
            }
            var bcProcessed = GetCorrectedBC(hipcConfiguration, audiogramData, abrCorrection, config);

            if (!config.HasMakeAudiogramComplete())
                return bcProcessed;
            if (bcProcessed.IsEmpty())
                return bcProcessed;

            var completeProcessedAudiogram = MakeComplete(bcProcessed);

            LogSpectrum(completeProcessedAudiogram, $"{nameof(GetBC)} ({side})");

            return completeProcessedAudiogram;
        }

        /// <summary>
        /// Sensorineural threshold computed as corrected AC minus the smoothed air-bone gap. The
        /// result is always completed and logged, whatever the completion flag says. With no BC, or
        /// with no gap above 10 dB, the gap is all zeros and the result equals the completed AC.
        /// </summary>
        public Audiogram GetBCSensorineural(HipcConfiguration hipcConfiguration, ClinicalPatientData clinicalPatient, string rationaleName, StrictSide side, AudiogramProcessingConfiguration configuration = null)
        {
            var audiogramData = new AudiogramData(clinicalPatient, side, configuration);
            var audiometry = GetAudiometry(clinicalPatient);
            var realEarData = GetRealEarData(clinicalPatient, side);
            var ageInMonths = clinicalPatient.AgeInMonths;
            var gender = clinicalPatient.Gender;
            var abrCorrection = GetABRCorrection(hipcConfiguration, audiometry, clinicalPatient.ABRCorrections);
            var config = GetConfiguration(configuration);
            var acProcessed = GetCorrectedAC(hipcConfiguration, audiogramData, audiometry, realEarData, ageInMonths, gender, rationaleName, abrCorrection, config);
            // Completion is required here because AirBoneGapOperation pairs AC value i with gap
            // value i, and the gap is laid out on the full grid.
            acProcessed = MakeComplete(acProcessed);

            var bcProcessed = GetCorrectedBC(hipcConfiguration, audiogramData, abrCorrection, config);
            var airBoneGap = GetAirBoneGap(acProcessed, bcProcessed);
            // The subtraction edits values in place, so it runs on the result of Copy().
            var acProcessedCopy = acProcessed.Copy();
            SubtractAirBoneGap(acProcessedCopy, airBoneGap);

            LogSpectrum(acProcessedCopy, $"{nameof(GetBCSensorineural)} ({side})");

            return acProcessedCopy;
        }

        /// <summary>
        /// Computes the UCL audiogram.
        /// </summary>
        public Audiogram GetUCL(HipcConfiguration hipcConfiguration, ClinicalPatientData clinicalPatient, string rationaleName, StrictSide side, AudiogramProcessingConfiguration configuration = null)
        {
            var audiogramData = new AudiogramData(clinicalPatient, side, configuration);
            var audiometry = GetAudiometry(clinicalPatient);
            var realEarData = GetRealEarData(clinicalPatient, side);
            var ageInMonths = clinicalPatient.AgeInMonths;
            var gender = clinicalPatient.Gender;
            var abrCorrection = GetABRCorrection(hipcConfiguration, audiometry, clinicalPatient.ABRCorrections);
            var config = GetConfiguration(configuration);

            // In ABR-only mode this returns the stored normal UCL minus the ABR correction, with
            // no estimation and no completion.
            if (config.HasApplyOnlyABRCorrectionAttribute())
                return ApplyABRCorrection(abrCorrection, audiogramData.NormalAudiograms.UCLAudiogram);

            var uclProcessed = GetCorrectedUCL(hipcConfiguration, audiogramData, audiometry, realEarData, ageInMonths, gender, rationaleName, abrCorrection, config);
            // Estimation runs only when no measured UCL survives and estimation is not switched
            // off. A null configuration counts as allowing estimation.
            if (uclProcessed.IsEmpty() &&
                 (configuration == null ||
                  configuration.UCLEstimationMethod != UCLEstimationMethod.None))
            {
                // The estimate needs corrected AC, corrected BC and the sensorineural BC.
                // GetBCSensorineural rebuilds its own inputs from clinicalPatient.
                var acProcessed = GetCorrectedAC(hipcConfiguration, audiogramData, audiometry, realEarData, ageInMonths, gender, rationaleName, abrCorrection, config);
                var bcProcessed = GetCorrectedBC(hipcConfiguration, audiogramData, abrCorrection, config);
                var bcsProcessed = GetBCSensorineural(hipcConfiguration, clinicalPatient, rationaleName, side, config);
                // AutomaticEstimate ignores bcsProcessed and recomputes a sensorineural threshold
                // from AC and BC. NormalHearingBased uses bcsProcessed directly.
                uclProcessed = GetEstimatedUCLS(hipcConfiguration, acProcessed, bcProcessed, bcsProcessed, config?.UCLEstimationMethod ?? UCLEstimationMethod.AutomaticEstimate);
                var airBoneGap = GetAirBoneGap(acProcessed, bcProcessed);
                // The estimate starts from sensorineural thresholds, so the gap is added back,
                // reversing the subtraction used to derive its input. For example, an estimated
                // 105 dB with a 20 dB gap at that index becomes 125 dB.
                AddAirBoneGap(uclProcessed, airBoneGap);
            }

            if (!config.HasMakeAudiogramComplete())
                return uclProcessed;
            if (uclProcessed.IsEmpty())
                return uclProcessed;

            var completeProcessedAudiogram = MakeComplete(uclProcessed);

            LogSpectrum(completeProcessedAudiogram, $"{nameof(GetUCL)} ({side})");

            return completeProcessedAudiogram;
        }

        /// <summary>
        /// Same flow as GetUCL but from uncorrected measurements. A measured UCL is used when
        /// present; otherwise it is estimated from uncorrected AC (falling back to BC) and
        /// uncorrected BC. The bcs passed to the estimator still comes from GetBCSensorineural,
        /// which follows the corrected path.
        /// </summary>
        public Audiogram GetNonCorrectedUCL(HipcConfiguration hipcConfiguration, ClinicalPatientData clinicalPatient, string rationaleName, StrictSide side, AudiogramProcessingConfiguration configuration = null)
        {
            var audiogramData = new AudiogramData(clinicalPatient, side, configuration);
            var measuredNonCorrectedUCL = GetMeasuredNonCorrectedUCL(audiogramData, configuration);
            if (measuredNonCorrectedUCL.IsEmpty() &&
                (configuration == null ||
                configuration.UCLEstimationMethod != UCLEstimationMethod.None))
            {
                var nonCorrectedAC = GetNonCorrectedAC(hipcConfiguration, audiogramData, configuration);
                // With neither AC nor BC available, nothing is estimated and the empty measured
                // UCL is returned.
                if (!nonCorrectedAC.IsEmpty())
                {
                    var nonCorrectedBC = GetMeasuredNonCorrectedBC(hipcConfiguration, audiogramData, configuration);
                    var bcs = GetBCSensorineural(hipcConfiguration, clinicalPatient, rationaleName, side, configuration);
                    // A null configuration selects AutomaticEstimate here.
                    measuredNonCorrectedUCL = GetEstimatedUCLS(hipcConfiguration, nonCorrectedAC, nonCorrectedBC, bcs, configuration?.UCLEstimationMethod ?? UCLEstimationMethod.AutomaticEstimate);
                    var airBoneGap = GetAirBoneGap(nonCorrectedAC, nonCorrectedBC);
                    AddAirBoneGap(measuredNonCorrectedUCL, airBoneGap);
                }
            }

            var config = GetConfiguration(configuration);
            if (!config.HasMakeAudiogramComplete())
                return measuredNonCorrectedUCL;
            if (measuredNonCorrectedUCL.IsEmpty())
                return measuredNonCorrectedUCL;

            return MakeComplete(measuredNonCorrectedUCL);
        }

        /// <summary>
        /// Returns UCL on a sensorineural basis. A measured UCL is completed and has the air-bone
        /// gap subtracted, while an estimate already starts from sensorineural thresholds and is
        /// only completed. With no measured UCL and estimation switched off, an empty audiogram is
        /// returned. The result is logged in every branch.
        /// </summary>
        public Audiogram GetUCLSensorineural(HipcConfiguration hipcConfiguration, ClinicalPatientData clinicalPatient, string rationaleName, StrictSide side, AudiogramProcessingConfiguration configuration = null)
        {
            var audiogramData = new AudiogramData(clinicalPatient, side, configuration);
            var audiometry = GetAudiometry(clinicalPatient);
            var realEarData = GetRealEarData(clinicalPatient, side);
            var ageInMonths = clinicalPatient.AgeInMonths;
            var gender = clinicalPatient.Gender;
            var abrCorrection = GetABRCorrection(hipcConfiguration, audiometry, clinicalPatient.ABRCorrections);
            var config = GetConfiguration(configuration);

            var acProcessed = GetCorrectedAC(hipcConfiguration, audiogramData, audiometry, realEarData, ageInMonths, gender, rationaleName, abrCorrection, config);
            var bcProcessed = GetCorrectedBC(hipcConfiguration, audiogramData, abrCorrection, config);
            var uclProcessed = GetCorrectedUCL(hipcConfiguration, audiogramData, audiometry, realEarData, ageInMonths, gender, rationaleName, abrCorrection, config);

            Audiogram uclsProcessed;
            if (!uclProcessed.IsEmpty())
            {
                // Completion comes before the subtraction so that values line up by index with the
                // full-grid gap.
                uclsProcessed = MakeComplete(uclProcessed);
                var airBoneGap = GetAirBoneGap(acProcessed, bcProcessed);
                SubtractAirBoneGap(uclsProcessed, airBoneGap);
            }
            else if (configuration == null ||
                     configuration.UCLEstimationMethod != UCLEstimationMethod.None)
            {
                var bcsProcessed = GetBCSensorineural(hipcConfiguration, clinicalPatient, rationaleName, side, configuration);
                uclsProcessed = GetEstimatedUCLS(hipcConfiguration, acProcessed, bcProcessed, bcsProcessed, config?.UCLEstimationMethod ?? UCLEstimationMethod.AutomaticEstimate);
                uclsProcessed = MakeComplete(uclsProcessed);
            }
            else
            {
                uclsProcessed = new Audiogram();
            }

            LogSpectrum(uclsProcessed, $"{nameof(GetUCLSensorineural)} ({side})");

            return uclsProcessed;
        }

        /// <summary>
        /// Estimates MCL low from uncorrected AC (or BC when AC is missing), uncorrected BC and the
        /// measured UCL, then adds the air-bone gap back. With no AC or BC data the result is an
        /// empty audiogram, never null.
        /// </summary>
        public Audiogram GetNonCorrectedMCLLow(HipcConfiguration hipcConfiguration, ClinicalPatientData clinicalPatient, string rationaleName, StrictSide side, AudiogramProcessingConfiguration configuration = null)
        {
            var audiogramData = new AudiogramData(clinicalPatient, side, configuration);
            Audiogram mclLowProcessed = null;
            var nonCorrectedAc = GetNonCorrectedAC(hipcConfiguration, audiogramData, configuration);
            if (!nonCorrectedAc.IsEmpty())
            {
                var nonCorrectedBc = GetMeasuredNonCorrectedBC(hipcConfiguration, audiogramData, configuration);
                var measuredNonCorrectedUCL = GetMeasuredNonCorrectedUCL(audiogramData, configuration);
                mclLowProcessed = GetEstimatedMCLLowS(nonCorrectedAc, nonCorrectedBc, measuredNonCorrectedUCL);
                var airBoneGap = GetAirBoneGap(nonCorrectedAc, nonCorrectedBc);
                AddAirBoneGap(mclLowProcessed, airBoneGap);
            }
            mclLowProcessed = mclLowProcessed ?? new Audiogram();

            var config = GetConfiguration(configuration);
            if (!config.HasMakeAudiogramComplete())
                return mclLowProcessed;
            if (mclLowProcessed.IsEmpty())
                return mclLowProcessed;

            return MakeComplete(mclLowProcessed);
        }

        /// <summary>
        /// Mirror of GetNonCorrectedMCLLow that uses the MCL-high formulas.
        /// </summary>
        public Audiogram GetNonCorrectedMCLHigh(HipcConfiguration hipcConfiguration, ClinicalPatientData clinicalPatient, string rationaleName, StrictSide side, AudiogramProcessingConfiguration configuration = null)
        {
            var audiogramData = new AudiogramData(clinicalPatient, side, configuration);
            Audiogram mclHighProcessed = null;
            var nonCorrectedAc = GetNonCorrectedAC(hipcConfiguration, audiogramData, configuration);
            if (!nonCorrectedAc.IsEmpty())
            {
                var nonCorrectedBc = GetMeasuredNonCorrectedBC(hipcConfiguration, audiogramData, configuration);
                var measuredNonCorrectedUCL = GetMeasuredNonCorrectedUCL(audiogramData, configuration);
                mclHighProcessed = GetEstimatedMCLHighS(nonCorrectedAc, nonCorrectedBc, measuredNonCorrectedUCL);
                var airBoneGap = GetAirBoneGap(nonCorrectedAc, nonCorrectedBc);
                AddAirBoneGap(mclHighProcessed, airBoneGap);
            }
            mclHighProcessed = mclHighProcessed ?? new Audiogram();

            var config = GetConfiguration(configuration);
            if (!config.HasMakeAudiogramComplete())
                return mclHighProcessed;
            if (mclHighProcessed.IsEmpty())
                return mclHighProcessed;

            return MakeComplete(mclHighProcessed);
        }

        /// <summary>
        /// Averages the low and high curves value by value and keeps the low curve's frequencies.
        /// Both curves come from the same inputs along the same branch, so their frequency lists
        /// match. For example, low 60 dB and high 80 dB at one frequency give 70 dB. If either
        /// curve is empty, the result is empty.
        /// </summary>
        public Audiogram GetNonCorrectedMCL(HipcConfiguration hipcConfiguration, ClinicalPatientData clinicalPatient, string rationaleName, StrictSide side, AudiogramProcessingConfiguration configuration = null)
        {
            var mclLowProcessed = GetNonCorrectedMCLLow(hipcConfiguration, clinicalPatient, rationaleName, side, configuration);
            var mclHighProcessed = GetNonCorrectedMCLHigh(hipcConfiguration, clinicalPatient, rationaleName, side, configuration);
            if (mclLowProcessed.IsEmpty() || mclHighProcessed.IsEmpty())
            {
                var audiogram = new Audiogram();
                return audiogram;
            }

            var mclProcessed = new Audiogram
            {
                Frequencies = mclLowProcessed.Frequencies,
                Values = mclLowProcessed.Values.Zip(mclHighProcessed.Values, (l, h) => (l + h) / 2).ToArray()
            };
            var config = GetConfiguration(configuration);
            if (!config.HasMakeAudiogramComplete())
                return mclProcessed;
            if (mclProcessed.IsEmpty())
                return mclProcessed;

            return MakeComplete(mclProcessed);
        }

        /// <summary>
        /// Conductive part computed as processed AC minus sensorineural BC. Both curves are built
        /// independently from clinicalPatient with the same configuration.
        /// </summary>
        public Spectrum GetConductionalComponent(HipcConfiguration hipcConfiguration, ClinicalPatientData clinicalPatient, string rationaleName, StrictSide side, AudiogramProcessingConfiguration configuration = null)
        {
            var acProcessed = GetAC(hipcConfiguration, clinicalPatient, rationaleName, side, configuration);
            var bcSensorineural = GetBCSensorineural(hipcConfiguration, clinicalPatient, rationaleName, side, configuration);
            return GetConductionalComponent(acProcessed, bcSensorineural);
        }

        /// <summary>
        /// Starts from all zeros on the full grid and fills values only when both inputs are
        /// non-null and non-empty. AC is completed first because the difference pairs values by
        /// index with bcSensorineural, which GetBCSensorineural returns on the full grid.
        /// </summary>
        public Spectrum GetConductionalComponent(Audiogram acProcessed, Audiogram bcSensorineural)
        {
            var conductionalComponent = new Spectrum
            {
                Frequencies = audiologicalFrequencies,
                Values = new double[audiologicalFrequencies.Length]
            };
            if (acProcessed != null
                && bcSensorineural != null
                && !acProcessed.IsEmpty()
                && !bcSensorineural.IsEmpty())
            {
                var acCompleted = MakeComplete(acProcessed);
                conductionalComponent.Values = acCompleted.Values.Zip(
                    bcSensorineural.Values, (ac, bc) => ac - bc).ToArray();
            }
            return conductionalComponent;
        }

        /// <summary>
        /// Uncorrected, validated AC from the in-situ handler. Unlike the private overload, this
        /// does not fall back to BC when AC is empty.
        /// </summary>
        public Audiogram GetNonCorrectedAC(HipcConfiguration hipcConfiguration, ClinicalPatientData clinicalPatient, string rationaleName, StrictSide side, AudiogramProcessingConfiguration configuration = null)
        {
            var audiogramData = new AudiogramData(clinicalPatient, side, configuration);
            var measuredNonCorrectedAC = GetMeasuredNonCorrectedAC(hipcConfiguration, audiogramData, configuration);

            if (!GetConfiguration(configuration).HasMakeAudiogramComplete())
                return measuredNonCorrectedAC;
            if (measuredNonCorrectedAC.IsEmpty())
                return measuredNonCorrectedAC;

            return MakeComplete(measuredNonCorrectedAC);
        }

        public Audiogram GetNonCorrectedBC(HipcConfiguration hipcConfiguration, ClinicalPatientData clinicalPatient, string rationaleName, StrictSide side, AudiogramProcessingConfiguration configuration = null)
        {
            var audiogramData = new AudiogramData(clinicalPatient, side, configuration);
            var measuredNonCorrectedBC = GetMeasuredNonCorrectedBC(hipcConfiguration, audiogramData, configuration);

            if (!GetConfiguration(configuration).HasMakeAudiogramComplete())
                return measuredNonCorrectedBC;
            if (measuredNonCorrectedBC.IsEmpty())
                return measuredNonCorrectedBC;

            return MakeComplete(measuredNonCorrectedBC);
        }

        /// <summary>
        /// Computes a severity for each available side with the default configuration and combines
        /// the results through CalculateSeverityBinaural. Returns "Undefined" when the patient has
        /// no measured audiograms.
        /// </summary>
        public String GetSeverity(ClinicalPatientData clinicalPatient, Sideable<InstrumentSelectionData> instrumentSelectionData = null)
        {
            var rationaleName = GetRationaleName(instrumentSelectionData, clinicalPatient);
            var measuredAudiograms = clinicalPatient.MeasuredAudiograms;
            if (measuredAudiograms == null)
                return "Undefined";
            var severity = new Sideable<String>();
            foreach (var side in measuredAudiograms.StrictSides())
            {
                var audiogramData = new AudiogramData(clinicalPatient, side, DefaultConfiguration());
                var sideSeverity = "Undefined";
                // Prefers the side's own instrument key, then the opposite side's key. The value
                // stays null when neither is set.
                var hipcConfiguration = instrumentSelectionData?.Value(side)?.InstrumentKey ?? instrumentSelectionData?.Value(side.Flip())?.InstrumentKey;
                sideSeverity = GetSideSeverity(hipcConfiguration, clinicalPatient, rationaleName, audiogramData, side, DefaultConfiguration());
                severity.Assign(side, sideSeverity);

            }
            return audiogramCategorization.CalculateSeverityBinaural(severity);
        }

        /// <summary>
        /// Single-side version of GetSeverity that uses the caller's HIPC configuration and the
        /// default processing configuration.
        /// </summary>
        public String GetMonauralSeverity(HipcConfiguration hipcConfiguration, ClinicalPatientData clinicalPatient, string rationaleName, StrictSide side)
        {
            if (clinicalPatient.MeasuredAudiograms == null)
                return "Undefined";
            var audiogramData = new AudiogramData(clinicalPatient, side, DefaultConfiguration());
            var monauralSeverity = GetSideSeverity(hipcConfiguration, clinicalPatient, rationaleName, audiogramData, side, DefaultConfiguration());
            return monauralSeverity;
        }

        /// <summary>
        /// Pass-through to the categorization service.
        /// </summary>
        public String GetAudiogramShape(StrictSide strictSide, Sideable<HipcConfiguration> hipcConfigurations, Sideable<Audiogram> acAudiogram, Sideable<Audiogram> bcAudiogram, Sideable<Audiogram> uclAudiogram)
        {
            return audiogramCategorization.CalculateShape(strictSide, hipcConfigurations, acAudiogram, bcAudiogram, uclAudiogram);
        }

        public IDictionary<String, Double> GetAudiogramShapeScore(HipcConfiguration hipcConfiguration, Audiogram acProcessed, Audiogram bcSensorineural, Audiogram uclSensorineural)
        {
            return audiogramCategorization.CalculateScores(hipcConfiguration, acProcessed, bcSensorineural, uclSensorineural);
        }

        /// <summary>
        /// Tells callers whether the in-situ path would be taken for a side under the given
        /// configuration.
        /// </summary>
        public Boolean InSituAudiogramUsed(ClinicalPatientData clinicalPatient, StrictSide side, AudiogramProcessingConfiguration configuration = null)
        {
            return UseInSituAudiogram(new AudiogramData(clinicalPatient, side, configuration), configuration);
        }

        /// <summary>
        /// Classifies one side from the sensorineural BC and the conductive component at 1000 Hz. A
        /// label is produced only when some valid AC, or BC as fallback, survives tag filtering;
        /// otherwise the result is "Undefined". GetBCSensorineural gets no config here, so it runs
        /// on defaults whatever config is passed in.
        /// </summary>
        private String GetSideSeverity(
            HipcConfiguration hipcConfiguration,
            ClinicalPatientData clinicalPatient,
            string rationaleName, AudiogramData audiogramData,
            StrictSide side,
            AudiogramProcessingConfiguration config)
        {
            var nonCorrectedAc = GetNonCorrectedValidatedAC(hipcConfiguration, audiogramData, config);
            var bcSensorineural = GetBCSensorineural(hipcConfiguration, clinicalPatient, rationaleName, side);
            // GetValue(1000) reads the 1000 Hz entry of the full-grid component.
            var conductionalComponent = GetConductionalComponent(hipcConfiguration, clinicalPatient, rationaleName, side,
                                                                     config).GetValue(1000);

            if (!nonCorrectedAc.IsEmpty())
            {
                var sideSeverity = audiogramCategorization.CalculateSeverityMonaural(bcSensorineural, conductionalComponent);
                return sideSeverity;
            }
            return "Undefined";
        }

        /// <summary>
        /// Validated uncorrected AC, with entries dropped by RemoveInvalidEntries under config. If
        /// nothing remains, the BC filtered the same way is used instead, so the result may be a BC
        /// curve.
        /// </summary>
        private Audiogram GetNonCorrectedValidatedAC(HipcConfiguration hipcConfiguration, AudiogramData audiogramData, AudiogramProcessingConfiguration config)
        {
            var nonCorrectedAcAudiogram = GetMeasuredNonCorrectedAC(hipcConfiguration, audiogramData, config);
            nonCorrectedAcAudiogram.RemoveInvalidEntries(config);

            if (nonCorrectedAcAudiogram.IsEmpty())
            {
                nonCorrectedAcAudiogram = GetNonCorrectedValidatedBC(hipcConfiguration, audiogramData, config);
            }

            return nonCorrectedAcAudiogram;
        }

        private Audiogram GetNonCorrectedValidatedBC(HipcConfiguration hipcConfiguration, AudiogramData audiogramData, AudiogramProcessingConfiguration config)
        {
            var nonCorrectedBcAudiogram = GetMeasuredNonCorrectedBC(hipcConfiguration, audiogramData, config);
            nonCorrectedBcAudiogram.RemoveInvalidEntries(config);
            return nonCorrectedBcAudiogram;
        }

        /// <summary>
        /// Same AC-then-BC fallback as GetNonCorrectedValidatedAC, but without RemoveInvalidEntries
        /// filtering.
        /// </summary>
        private Audiogram GetNonCorrectedAC(HipcConfiguration hipcConfiguration, AudiogramData audiogramData, AudiogramProcessingConfiguration config)
        {
            var nonCorrectedAcAudiogram = GetMeasuredNonCorrectedAC(hipcConfiguration, audiogramData, config);

            if (nonCorrectedAcAudiogram.IsEmpty())
            {
                nonCorrectedAcAudiogram = GetMeasuredNonCorrectedBC(hipcConfiguration, audiogramData, config);
            }

            return nonCorrectedAcAudiogram;
        }

        /// <summary>
        /// Returns Copy() of the stored normal AC when it exists, otherwise a new empty audiogram.
        /// </summary>
        private static Audiogram GetNormalACAudiogram(AudiogramData audiogramData)
        {
            return ACAudiogramExists(audiogramData.NormalAudiograms) ?
                audiogramData.NormalAudiograms.ACAudiogram.Copy() :
                new Audiogram();
        }

        private Audiogram GetMeasuredNonCorrectedAC(
            HipcConfiguration hipcConfiguration,
            AudiogramData audiogramData,
            AudiogramProcessingConfiguration config)
        {
            // The handler for the device type decides which AC is returned for this data and
            // config. The result is then reduced to the grid and clipped to range.
            var audiogram = GetInSituAudiogramHandler(hipcConfiguration).GetAC(audiogramData, config);
            return ValidateAudiogram(audiogram);
        }

        private Audiogram GetMeasuredNonCorrectedBC(
            HipcConfiguration hipcConfiguration,
            AudiogramData audiogramData,
            AudiogramProcessingConfiguration config)
        {
            var inSituAudiogramHandler = GetInSituAudiogramHandler(hipcConfiguration);

            // An excluded BC is replaced by an empty audiogram before the handler is consulted.
            // This also zeroes every downstream air-bone gap, because GetAirBoneGap returns zeros
            // for an empty BC.
            var bcAudiogram = audiogramData.IsBCAudiogramExcluded
                                ? new Audiogram()
                                : inSituAudiogramHandler.GetBC(audiogramData, config);
            return ValidateAudiogram(bcAudiogram);
        }

        private Audiogram GetMeasuredNonCorrectedUCL(
            AudiogramData audiogramData,
            AudiogramProcessingConfiguration config)
        {
            // No UCL is offered while the in-situ audiogram is in use, and none when the normal
            // set lacks one.
            if (UseInSituAudiogram(audiogramData, config) ||
                !UCLAudiogramExists(audiogramData.NormalAudiograms))
                return new Audiogram();

            return ValidateAudiogram(audiogramData.NormalAudiograms.UCLAudiogram);
        }

        /// <summary>
        /// Null or empty input gives a new empty Audiogram. Otherwise the input's Copy() is reduced
        /// to audiologicalFrequencies and clipped to AudiogramLowLimit..AudiogramHighLimit.
        /// </summary>
        private Audiogram ValidateAudiogram(Audiogram audiogram)
        {
            if (audiogram.IsNullOrEmpty())
                return new Audiogram();
            var validatedAudiogram = audiogram.Copy();
            validatedAudiogram.RemoveAllBut(audiologicalFrequencies);
            validatedAudiogram.ClipToRange(AudiogramLowLimit, AudiogramHighLimit);
            return validatedAudiogram;

        }
        /// <summary>
        /// True only when the data requests the in-situ audiogram and that audiogram is non-null,
        /// non-empty and has at least one valid frequency under the normalised config.
        /// </summary>
        public static bool UseInSituAudiogram(AudiogramData audiogramData, AudiogramProcessingConfiguration config)
        {
            var useInSituAudiogram = audiogramData.UseInSituAudiogram && InSituAudiogramExists(audiogramData.InSituAudiogram, config);
            return useInSituAudiogram;
        }

        /// <summary>
        /// All-zero curve on the full grid. GetCorrectedAC returns it when no AC or BC is usable,
        /// so index-based gap operations still get a full-length array.
        /// </summary>
        private Audiogram ZeroAudiogram()
        {
            var zero = Enumerable.Repeat(0.0, audiologicalFrequencies.Length).ToArray();
            return new Audiogram { Frequencies = audiologicalFrequencies, Values = zero };
        }

        /// <summary>
        /// Takes validated AC, or BC as fallback. When the in-situ audiogram is not used, it adds
        /// the transducer correction and subtracts the ABR correction; an in-situ audiogram passes
        /// through uncorrected. For example, 40 dB measured, +3 dB transducer and 5 dB ABR
        /// correction give 38 dB. A BC fallback curve gets the same corrections.
        /// </summary>
        private Audiogram GetCorrectedAC(
            HipcConfiguration hipcConfiguration,
            AudiogramData audiogramData,
            Audiometry audiometry,
            RealEarData realEarData,
            Int32 ageInMonths,
            GenderId gender,
            string rationaleName,
            Spectrum abrCorrection,
            AudiogramProcessingConfiguration config)
        {
            var measuredAudiogram = GetNonCorrectedValidatedAC(hipcConfiguration, audiogramData, config);
            if (!measuredAudiogram.IsEmpty())
            {
                if (!UseInSituAudiogram(audiogramData, config))
                {
                    var transducerCorrection = realEarEngine.GetTransducerCorrection(hipcConfiguration, audiometry, realEarData, ageInMonths, gender, rationaleName);
                    if (transducerCorrection != null)
                    {
                        measuredAudiogram.Add(transducerCorrection);
                    }
                    if (abrCorrection != null)
                    {
                        measuredAudiogram.Subtract(abrCorrection);
                    }
                }
            }
            else
            {
                measuredAudiogram = ZeroAudiogram();
            }
            return measuredAudiogram;
        }

        /// <summary>
        /// BC gets only the ABR correction. An empty BC is returned as is, unlike GetCorrectedAC,
        /// which substitutes zeros.
        /// </summary>
        private Audiogram GetCorrectedBC(
            HipcConfiguration hipcConfiguration,
            AudiogramData audiogramData,
            Spectrum abrCorrection,
            AudiogramProcessingConfiguration config)
        {
            var measuredAudiogram = GetNonCorrectedValidatedBC(hipcConfiguration, audiogramData, config);

            if (measuredAudiogram.IsEmpty())
                return measuredAudiogram;

            if (abrCorrection != null)
            {
                measuredAudiogram.Subtract(abrCorrection);
            }

            return measuredAudiogram;
        }

        private Audiogram GetCorrectedUCL(
            HipcConfiguration hipcConfiguration,
            AudiogramData audiogramData,
            Audiometry audiometry,
            RealEarData realEarData,
            Int32 ageInMonths,
            GenderId gender,
            string rationaleName,
            Spectrum abrCorrection,
            AudiogramProcessingConfiguration config)
        {
            // UCL gets both corrections like AC but needs no in-situ branch, because
            // GetMeasuredNonCorrectedUCL already returns empty whenever the in-situ audiogram is
            // used.
            var measuredAudiogram = GetMeasuredNonCorrectedUCL(audiogramData, config);
            // Entries rejected under config are dropped before the emptiness check, so a UCL with
            // only invalid entries counts as missing.
            measuredAudiogram.RemoveInvalidEntries(config);
            if (measuredAudiogram.IsEmpty())
                return measuredAudiogram;

            var transducerCorrection = realEarEngine.GetTransducerCorrection(hipcConfiguration, audiometry, realEarData, ageInMonths, gender, rationaleName);
            if (transducerCorrection != null)
            {
                measuredAudiogram.Add(transducerCorrection);
            }
            if (abrCorrection != null)
            {
                measuredAudiogram.Subtract(abrCorrection);
            }
            return measuredAudiogram;
        }

        /// <summary>
        /// Returns null for None and for any method the switch does not list. The public callers
        /// check for None before calling.
        /// </summary>
        private Audiogram GetEstimatedUCLS(
            HipcConfiguration hipcConfiguration,
            Audiogram ac,
            Audiogram bc,
            Audiogram bcs,
            UCLEstimationMethod uclEstimationMethod)
        {
            Audiogram ucls = null;
            switch (uclEstimationMethod)
            {
                case UCLEstimationMethod.None:
                    break;
                case UCLEstimationMethod.AutomaticEstimate:
                    // AutomaticEstimate ignores the bcs argument and recomputes a sensorineural
                    // threshold from ac and bc.
                    var completedBcs = CalculateBcsForUclMclEstimation(ac, bc);
                    ucls = new Audiogram
                    {
                        Frequencies = completedBcs.Frequencies,
                        Values = completedBcs.Values.Select(EstimateUclFromHtl).ToArray()
                    };
                    break;
                case UCLEstimationMethod.NormalHearingBased:
                    ucls = GetUCLestimationBasedOnNormalHearing(hipcConfiguration, ac, bcs);
                    break;
            }
            return ucls;
        }

        /// <summary>
        /// Without a UCL, MCL low comes from the threshold alone. With a UCL, the UCL is moved to a
        /// sensorineural basis by subtracting the gap and then combined with the threshold over the
        /// union of both frequency lists.
        /// </summary>
        private Audiogram GetEstimatedMCLLowS(Audiogram ac, Audiogram bc, Audiogram ucl)
        {
            var bcs = CalculateBcsForUclMclEstimation(ac, bc);
            if (ucl.IsEmpty())
            {
                var singleSidedMclLow = new Audiogram
                                            {
                                                Frequencies = bcs.Frequencies,
                                                Values = bcs.Values.Select(EstimateMclLowFromHtl).ToArray()
                                            };
                return singleSidedMclLow;
            }
            // A completed copy is used because SubtractAirBoneGap pairs values by index with the
            // full grid and changes values in place.
            var completedUcl = MakeComplete(ucl);
            var airBoneGap = GetAirBoneGap(ac, bc);
            SubtractAirBoneGap(completedUcl, airBoneGap);

            return EstimateMclFromHtlAndUcl(bcs, completedUcl, EstimateMclLowFromHtlAndUcl);
        }

        /// <summary>
        /// Same structure as GetEstimatedMCLLowS, using the MCL-high formulas.
        /// </summary>
        private Audiogram GetEstimatedMCLHighS(Audiogram ac, Audiogram bc, Audiogram ucl)
        {
            var bcs = CalculateBcsForUclMclEstimation(ac, bc);
            if (ucl.IsEmpty())
            {
                var singleSidedMclHigh = new Audiogram
                                             {
                                                 Frequencies = bcs.Frequencies,
                                                 Values = bcs.Values.Select(EstimateMclHighFromHtl).ToArray()
                                             };
                return singleSidedMclHigh;
            }
            var completedUcl = MakeComplete(ucl);
            var airBoneGap = GetAirBoneGap(ac, bc);
            SubtractAirBoneGap(completedUcl, airBoneGap);

            return EstimateMclFromHtlAndUcl(bcs, completedUcl, EstimateMclHighFromHtlAndUcl);
        }

        /// <summary>
        /// Sensorineural threshold computed as AC minus the gap, paired by index with the full-grid
        /// gap. Where the gap is positive at a frequency that AC lacks but BC has, BC's own value
        /// is inserted so that point is not lost.
        /// </summary>
        private Audiogram CalculateBcsForUclMclEstimation(Audiogram ac, Audiogram bc)
        {
            var airBoneGap = GetAirBoneGap(ac, bc);
            var bcs = ac.Copy();
            SubtractAirBoneGap(bcs, airBoneGap);

            for (var i = 0; i < airBoneGap.Values.Length; i++)
            {
                if (!Double.IsNaN(airBoneGap.Frequencies[i]) && airBoneGap.Values[i] > 0)
                {
                    var frequency = airBoneGap.Frequencies[i];
                    if (!ac.HasValueAt(frequency) &&
                        bc.HasValueAt(frequency))
                    {
                        bcs.InsertValue(frequency, bc.GetValue(frequency));
                    }
                }
            }
            return bcs;
        }

        private static void AddAirBoneGap(Audiogram audiogram, Spectrum airBoneGap)
        {
            AirBoneGapOperation(audiogram, airBoneGap, (a, b) => a + b);
        }

        private static void SubtractAirBoneGap(Audiogram audiogram, Spectrum airBoneGap)
        {
            AirBoneGapOperation(audiogram, airBoneGap, (a, b) => a - b);
        }

        /// <summary>
        /// Applies the operation in place over the audiogram's length. Values are matched by
        /// position, not frequency, so the gap needs at least as many values.
        /// </summary>
        private static void AirBoneGapOperation(Audiogram audiogram, Spectrum airBoneGap, Func<Double, Double, Double> operation)
        {
            for (var i = 0; i < audiogram.Values.Length; i++)
            {
                audiogram.Values[i] = operation(audiogram.Values[i], airBoneGap.Values[i]);
            }
        }

        /// <summary>
        /// Starts as zeros on the full grid and stays zero unless BC has at least two of the listed
        /// frequencies and some raw gap exceeds 10 dB. In that case the gaps are quantized,
        /// smoothed across neighbouring BC points and resampled onto the grid.
        /// </summary>
        private Spectrum GetAirBoneGap(Audiogram ac, Audiogram bc)
        {
            var airBoneGap = new Spectrum
            {
                Frequencies = audiologicalFrequencies,
                Values = new double[audiologicalFrequencies.Length]
            };
            if (!bc.IsEmpty())
            {
                // Minimum 2 measurements required to do any estimation
                var airBoneGapFrequencies = new List<Double> { 250, 500, 750, 1000, 1500, 2000, 3000, 4000 };
                // Passing this check also guarantees BC has at least two values, so the smoothing
                // loop can read index 1 and index Length - 2.
                if (bc.Frequencies.Intersect(airBoneGapFrequencies).Count() >= 2)
                {
                    // Gaps up to 5 dB are set to 0 dB, gaps up to 10 dB are set to 7.5 dB
                    var baseAirBoneGap = new Spectrum
                    {
                        Frequencies = bc.Frequencies,
                        Values = bc.Values.Zip(ac.GetValues(bc.Frequencies), (v1, v2) => v2 - v1).ToArray()
                    };
                    // If every raw gap is at most 10 dB, the whole gap stays zero and no
                    // quantization is applied.
                    if (baseAirBoneGap.Values.Any(x => x > 10))
                    {
                        var limitedAirBoneGap = new Spectrum
                        {
                            Frequencies = bc.Frequencies,
                            Values =
                                baseAirBoneGap.Values.Select(x => x <= 10 ? (x <= 5 ? 0 : 7.5) : x).ToArray()
                        };
                        var smoothedAirBoneGap = new Spectrum
                        {
                            Frequencies = bc.Frequencies,
                            Values = new Double[bc.Frequencies.Length]
                        };
                        // Three-point weighted average: 0.25/0.5/0.25 inside and 0.75/0.25 at the
                        // ends. For example, limited gaps 0, 7.5 and 20 at three BC points smooth
                        // to 1.875, 8.75 and 16.875.
                        for (var i = 0; i < limitedAirBoneGap.Values.Length; i++)
                        {
                            if (i == 0)
                            {
                                smoothedAirBoneGap.Values[0] = (limitedAirBoneGap.Values[0] * 0.75 +
                                                                  limitedAirBoneGap.Values[1] * 0.25);
                            }
                            else if (i == limitedAirBoneGap.Values.Length - 1)
                            {
                                smoothedAirBoneGap.Values[limitedAirBoneGap.Values.Length - 1] =
                                    limitedAirBoneGap.Values[limitedAirBoneGap.Values.Length - 1] * 0.75 +
                                    limitedAirBoneGap.Values[limitedAirBoneGap.Values.Length - 2] * 0.25;
                            }
                            else
                            {
                                smoothedAirBoneGap.Values[i] =
                                    limitedAirBoneGap.Values[i - 1] * 0.25 + limitedAirBoneGap.Values[i] * 0.5 +
                                    limitedAirBoneGap.Values[i + 1] * 0.25;
                            }
                        }

                        // Resampled onto the full grid so the later index-based operations line
                        // up.
                        airBoneGap = MakeComplete(smoothedAirBoneGap);
                    }
                }
            }

            return airBoneGap;
        }

        private static Audiogram EstimateMclFromHtlAndUcl(Audiogram bcs, Audiogram ucls,
            Func<Double, Double, double> estimationFunction)
        {
            // Frequencies are the sorted, de-duplicated union of both inputs, and each is read
            // through GetValue on both curves.
            var frequencies = bcs.Frequencies.Concat(ucls.Frequencies).Distinct().ToList();
            frequencies.Sort();
            return new Audiogram
            {
                Frequencies = frequencies.ToArray(),
                Values = frequencies.Select(f => estimationFunction(bcs.GetValue(f), ucls.GetValue(f))).ToArray()
            };
        }

        /// <summary>
        /// Combines a linear term with 0.0139 times the MCL-low polynomial and 1.227 times the
        /// MCL-high polynomial. For example, htl 0 gives about 107.9 dB and htl 60 about 105.6 dB.
        /// </summary>
        private static Double EstimateUclFromHtl(Double htl)
        {
            return 3.165 - 0.257 * htl + 0.0139 * (59.98 + 0.0836 * htl + 0.004062 * htl * htl) +
                   1.227 * (84.65 - 0.0824 * htl + 0.004292 * htl * htl);
        }

        private static Double EstimateMclLowFromHtl(Double htl)
        {
            // Quadratic in threshold. For example, htl 0 gives 59.98 dB and htl 60 about 79.6 dB.
            return 59.98 + 0.0836 * htl + 0.004062 * htl * htl;
        }

        /// <summary>
        /// The first formula applies only to thresholds up to 90 dB with a UCL of at least 0.5·htl
        /// + 55. For example, htl 40 with UCL 100 (limit 75) gives 71.49, while htl 40 with UCL 70
        /// gives 0.638·40 + 0.362·70 = 50.86.
        /// </summary>
        private static Double EstimateMclLowFromHtlAndUcl(Double htl, Double ucl)
        {
            if (htl <= 90 && ucl >= 0.5 * htl + 55)
            {
                return 24.29 + 0.38 * htl + 0.32 * ucl;
            }
            else
            {
                return 0.638 * htl + 0.362 * ucl;
            }
        }

        private static Double EstimateMclHighFromHtl(Double htl)
        {
            // For example, htl 0 gives 84.65 dB and htl 60 about 95.2 dB.
            return 84.65 - 0.0824 * htl + 0.004292 * htl * htl;
        }

        /// <summary>
        /// Uses the same branch condition as the low variant. For example, htl 40 with UCL 100
        /// gives 87.91, while htl 40 with UCL 70 gives 0.236·40 + 0.764·70 = 62.92.
        /// </summary>
        private static Double EstimateMclHighFromHtlAndUcl(Double htl, Double ucl)
        {
            if (htl <= 90 && ucl >= 0.5 * htl + 55)
            {
                return 23.11 + 0.22 * htl + 0.56 * ucl;
            }
            else
            {
                return 0.236 * htl + 0.764 * ucl;
            }
        }

        private static Boolean IsDSL(string rationaleName)
        {
            // Matches only these two exact strings, since string == is ordinal and case-sensitive.
            return rationaleName == "FVM.FittingRationale.DSL50aAdult" ||
                   rationaleName == "FVM.FittingRationale.DSL50aPaed";
        }

        /// <summary>
        /// Null or empty input is returned as the same reference. Otherwise the correction is
        /// subtracted from Copy(), and a null correction leaves that copy unchanged.
        /// </summary>
        private static Audiogram ApplyABRCorrection(Spectrum ABRCorrection, Audiogram audiogram)
        {
            if (audiogram == null || audiogram.IsEmpty())
                return audiogram;

            var acProcessed = audiogram.Copy();
            if (ABRCorrection != null)
            {
                acProcessed.Subtract(ABRCorrection);
            }
            return acProcessed;
        }

        /// <summary>
        /// Only automatic graphical audiometry gets an ABR correction: the patient's own, resampled
        /// to the grid, or the built-in table when none is stored. Every other case returns null,
        /// which callers treat as no correction.
        /// </summary>
        private Spectrum GetABRCorrection(HipcConfiguration hipcConfiguration, Audiometry audiometry, Spectrum abrCorrection)
        {
            if (audiometry.AudiometryMethod == AudiometryMethod.Automatic &&
                audiometry.AudiometryUnit == AudiometryUnit.Graphical)
            {
                return abrCorrection?.ToFrequencies(audiologicalFrequencies) ??
                       new Spectrum
                           {
                               Frequencies = audiologicalFrequencies,
                               Values = AudiologicalConstants.ABRCorrections
                           };
            }
            return null;
        }

        private static RealEarData GetRealEarData(ClinicalPatientData clinicalPatient, StrictSide side)
        {
            // When the patient has no real-ear data for this side, falls back to default data with
            // both origins marked as measured.
            var realEarData = clinicalPatient.RealEarData?.Value(side) ?? DefaultRealEarData();
            return realEarData;
        }

        private static RealEarData DefaultRealEarData()
        {
            return new RealEarData
            {
                DataOriginRECD = RealEarDataOrigin.Measured,
                DataOriginREUG = RealEarDataOrigin.Measured
            };
        }

        private static Audiometry GetAudiometry(ClinicalPatientData clinicalPatient)
        {
            // The default audiometry is manual pure-tone, so patients without audiometry never get
            // an ABR correction.
            var defaultAudiometry = new Audiometry { AudiometryMethod = AudiometryMethod.Manual, AudiometryTransducer = AudiometryTransducer.CrossPhones, AudiometryUnit = AudiometryUnit.PureTone };
            return clinicalPatient.Audiometry ?? defaultAudiometry;
        }

        /// <summary>
        /// Fills missing valid tags on the given object itself, so a caller's configuration is
        /// modified and returned as the same instance. A null argument yields a fresh default.
        /// </summary>
        public static AudiogramProcessingConfiguration GetConfiguration(AudiogramProcessingConfiguration configuration)
        {
            var config = configuration ?? DefaultConfiguration();
            config.ValidAudiogramMeasurementTags = config.ValidAudiogramMeasurementTags ?? DefaultValidAudiogramMeasurementTags();
            return config;
        }

        private static AudiogramProcessingConfiguration DefaultConfiguration()
        {
            // Creates a new instance on every call, with automatic UCL estimation and no
            // processing flags.
            return new AudiogramProcessingConfiguration { ValidAudiogramMeasurementTags = DefaultValidAudiogramMeasurementTags(), UCLEstimationMethod = UCLEstimationMethod.AutomaticEstimate, ProcessingFlags = ProcessingFlags.None };
        }

        public static bool ACAudiogramExists(AudiogramSet audiogramSet)
        {
            // Null-safe: a missing set or a missing AC counts as absent, as does an empty one.
            return audiogramSet?.ACAudiogram != null && !audiogramSet.ACAudiogram.IsEmpty();
        }

        public static bool BCAudiogramExists(AudiogramSet audiogramSet)
        {
            return audiogramSet?.BCAudiogram != null && !audiogramSet.BCAudiogram.IsEmpty();
        }

        private static bool UCLAudiogramExists(AudiogramSet audiogramSet)
        {
            return audiogramSet?.UCLAudiogram != null && !audiogramSet.UCLAudiogram.IsEmpty();
        }

        private static bool InSituAudiogramExists(Audiogram audiogram, AudiogramProcessingConfiguration config)
        {
            // The config is normalised first so HasAnyValidFreqs always sees measurement tags.
            return audiogram != null && !audiogram.IsEmpty() && audiogram.HasAnyValidFreqs(config: GetConfiguration(config));
        }

        private void LogSpectrum(Spectrum spectrum, string message)
        {
            // Throws on a null spectrum. Data is sent only when the named sensor is enabled, as a
            // two-row array of frequencies followed by values.
            if (spectrum == null)
            {
                throw new ArgumentNullException(nameof(spectrum));
            }

            message = message ?? String.Empty;

            if (this.Log().IsSensorEnabled("AudiogramProcessingSpectrumCorrection"))
            {
                var graphData = new[] { spectrum.Frequencies, spectrum.Values };
                this.Log().Sensor(graphData, "AudiogramProcessingSpectrumCorrection", $"{nameof(AudiogramProcessingEngineService)}: {message}");
            }
        }

        /// <summary>
        /// Estimates UCL from a normal-hearing UCL curve adjusted by threshold. For AC up to 60 dB,
        /// UCL = norm + 0.14·BCS + 0.75·(AC − BCS); above that, norm − 17.1 + 0.43·BCS + 0.75·(AC −
        /// BCS).
        /// </summary>
        private Audiogram GetUCLestimationBasedOnNormalHearing(HipcConfiguration hipcConfiguration, Audiogram ac, Audiogram bcSensornerial)
        {
            Spectrum uclNH;
            double[][] values;
            // Reads CCP.UCLForNormalHearing for this device from the injected constants model
            // field. If the constant is not found, the built-in 11-point curve is used.
            if (!configuration.TryGetConstant("CCP.UCLForNormalHearing", hipcConfiguration.ToHearingDeviceConfiguration(), out values))
            {
                uclNH = new Spectrum();
                uclNH.Frequencies = new double[] { 125, 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000 };
                uclNH.Values = new[] { 83.2, 89.2, 93.8, 95.3, 95.6, 99.2, 100.2, 101.4, 102.1, 100.2, 96.7 };
            }
            else
            {
                uclNH = values.ToSpectrum();
            }

            var dcComparer = new DoubleComparer(3);
            foreach (var f in uclNH.Frequencies)
            {
                var ac_HTL = ac.GetValue(f);
                var bcs_HTL = bcSensornerial.GetValue(f);
                var UCL_norm = uclNH.GetValue(f);
                double newUcl;
                // Compared through DoubleComparer(3). For example, at 1000 Hz with the built-in
                // 95.6, AC 40 and BCS 30 give 95.6 + 4.2 + 7.5 = 107.3, while AC 70 and BCS 50
                // give 95.6 − 17.1 + 21.5 + 15 = 115.
                if (dcComparer.Compare(ac_HTL, 60) <= 0)
                {
                    newUcl = UCL_norm + 0.14 * bcs_HTL + (ac_HTL - bcs_HTL) * 0.75;
                }
                else
                {
                    newUcl = UCL_norm - 17.1 + 0.43 * bcs_HTL + (ac_HTL - bcs_HTL) * 0.75;
                }
                // Each result is written back into uclNH at f, so the output keeps the table's
                // frequencies rather than audiologicalFrequencies.
                uclNH.InsertValue(f, newUcl);
            }

            return new Audiogram { Frequencies = uclNH.Frequencies, Values = uclNH.Values };
        }

        private Audiogram MakeComplete(Audiogram audiogram)
        {
            // Interpolates onto the full grid, the layout that every index-paired operation in
            // this class depends on.
            return audiogram.InterpolateAudiogram(audiologicalFrequencies, false);
        }

        private Spectrum MakeComplete(Spectrum audiogram)
        {
            // Spectrum version of completion, resampling onto the full grid with ToFrequencies.
            return audiogram.ToFrequencies(audiologicalFrequencies);
        }

        private IInSituAudiogramHandler GetInSituAudiogramHandler(HipcConfiguration hipcConfiguration)
        {
            // A configuration without a device type is treated as the HI type.
            var deviceType = hipcConfiguration.HearingDeviceType() ?? "HIPC.HearingDeviceType.HI";
            // First throws InvalidOperationException when no handler matches. If several match,
            // the earliest in the injected array is used.
            return inSituAudiogramHandlers.First(h => h.HearingDeviceType == deviceType);
        }
    }
}
