/*
 * Turns a patient's air-conduction audiogram data into acoustical curves for one ear in the adult
 * audiometry-equivalent environment. CalculateCurve gathers the instrument key, measured
 * audiograms, fitting rationale name and patient data for the requested side. It then picks a
 * source by curve type: the audiogram processing engine, the measured UCL audiogram, or a flat 0
 * dB line. Every source passes through ToAcousticalCurves, which yields a one-element list holding
 * a dB curve tagged Aided. That single curve is then repeated once per signal definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.AudiologyService;
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{

    /// <summary>
    /// Extracts the Acoustical Curves from the clinical patients audiograms.
    /// </summary>
    [Galmeria.Phoenix.Composition.Export(typeof(ICurveCalculator), IsSingleton = true)]
    internal class AudiogramAdapter: ICurveCalculator, Phoenix.ApplicationService.LoggingService.ILoggable
    {
        /// <summary>
        /// Taken from the factory once, at construction. Only its AudiologicalFrequencies are read,
        /// to build the AcThreshold0 line.
        /// </summary>
        private readonly IResponseEngineConfiguration configuration;
        /// <summary>
        /// Declared nullable but filled from a non-nullable constructor parameter, so each call
        /// site dereferences it with the null-forgiving operator.
        /// </summary>
        private readonly IAudiogramProcessingEngineService? audiogramProcessingEngine;

        public string? Name => nameof(AudiogramAdapter);

        /// <summary>
        /// Curve types supported/handled by our sensor.
        /// </summary>
        public CurveType[]? CurveTypes { get; } = new CurveType[]
        {
            CurveType.AcAudiogram,
            CurveType.AcAudiogramNonCorrected,
            CurveType.AcThreshold0,
            CurveType.ACUncomfortable,
            CurveType.AcUncomfortableNonCorrected,
            CurveType.AcMclNonCorrected,
            CurveType.AcMclLowNonCorrected,
            CurveType.AcMclHighNonCorrected,
        };

        /// <summary>
        /// Response Meta Type which identifies the responsiblity of the sensor:
        /// - the input 
        /// - the output 
        /// - the gain
        /// of an algorithm or its settings.
        /// </summary>
        public ResponseMetaType[]? ResponseMetaTypes { get; } = new ResponseMetaType[] { ResponseMetaType.Output };

        /// <summary>
        /// The simulation environment types supported/handled by our sensor.
        /// </summary>
        public SimulationEnvironmentType[]? SimulationEnvironmentTypes { get; } = new SimulationEnvironmentType[] { SimulationEnvironmentType.AudiometryEquivalentAdult };

        /// <summary>
        /// Logger instance for our sensor.
        /// </summary>
        public Phoenix.ApplicationService.LoggingService.ILogging? Logging { get; private set; }

        [Galmeria.Phoenix.Composition.ImportingConstructor]
        public AudiogramAdapter(
            ResponseEngineConfigurationFactory configurationFactory,
            IAudiogramProcessingEngineService audiogramProcessingEngine,
            [Galmeria.Phoenix.Composition.Instance(IsOptional = true)] Phoenix.ApplicationService.LoggingService.ILogging<AudiogramAdapter>? logging = null)
        {
            this.configuration = configurationFactory.Configuration;
            this.audiogramProcessingEngine = audiogramProcessingEngine;
            Logging = logging;
        }

        public List<AcousticalCurve> CalculateCurve(SessionData session, CurveSpecificData simData, CurveCalculatorInjectedFunctions fcns)
        {

            var result = new List<AcousticalCurve>();

            // These per-side inputs are read up front for every curve type, including
            // AcThreshold0, which uses none of them.
            var instKey = session.InstrumentSelection.Value(simData.Side).InstrumentKey;
            var audiograms = session.ClientData.ClinicalPatient.MeasuredAudiograms.Value(simData.Side);
            var fittingRationaleName = simData.SimulationEnvironment!.FittingRationaleName!;

            var patient = session.ClientData.ClinicalPatient.ToClinicalPatientData();
            // The NoCorrection flag is the only difference between AcAudiogram and
            // AcAudiogramNonCorrected, which call the same engine method.
            var config = new AudiogramProcessingConfiguration() { ProcessingFlags = AudiogramProcessingEngine.ProcessingFlags.NoCorrection };

            switch (simData.CurveType)
            {
                // Air conductor --------------------------------------------------------------------------------------
                case CurveType.AcAudiogram:
                    // Same engine call as the next case, but without the NoCorrection
                    // configuration.
                    result = ToAcousticalCurves(this.audiogramProcessingEngine!.GetNonCorrectedAC(instKey, patient, fittingRationaleName, simData.Side));
                    break;
                case CurveType.AcAudiogramNonCorrected:
                    result = ToAcousticalCurves(this.audiogramProcessingEngine!.GetNonCorrectedAC(instKey, patient, fittingRationaleName, simData.Side, config));
                    break;
                case CurveType.AcThreshold0:
                    // Flat 0 dB line with one zero per configured audiological frequency, so
                    // Frequencies and Values keep equal length; for example, six frequencies give
                    // six zeros.
                    result = ToAcousticalCurves(new Spectrum
                    {
                        Frequencies = this.configuration.AudiologicalFrequencies.ToArray(),
                        Values = Enumerable.Repeat(0.0, this.configuration.AudiologicalFrequencies.Count).ToArray(),
                    });
                    break;

                // Uncomfortable
                case CurveType.ACUncomfortable:
                    // Uses the measured UCL audiogram as it is, without the processing engine.
                    result = ToAcousticalCurves(audiograms.UCLAudiogram);
                    break;
                case CurveType.AcUncomfortableNonCorrected:
                    result = ToAcousticalCurves(this.audiogramProcessingEngine!.GetNonCorrectedUCL(instKey, patient, fittingRationaleName, simData.Side, config));
                    break;

                // Most Comfortable
                case CurveType.AcMclNonCorrected:
                    result = ToAcousticalCurves(this.audiogramProcessingEngine!.GetNonCorrectedMCL(instKey, patient, fittingRationaleName, simData.Side, config));
                    break;
                case CurveType.AcMclLowNonCorrected:
                    result = ToAcousticalCurves(this.audiogramProcessingEngine!.GetNonCorrectedMCLLow(instKey, patient, fittingRationaleName, simData.Side, config));
                    break;
                case CurveType.AcMclHighNonCorrected:
                    result = ToAcousticalCurves(this.audiogramProcessingEngine!.GetNonCorrectedMCLHigh(instKey, patient, fittingRationaleName, simData.Side, config));
                    break;

                // Any curve type the switch does not list raises NotImplementedException.
                default:
                    throw new System.NotImplementedException($"{nameof(AudiogramAdapter)}: Curve Type [{simData.CurveType}] not supported.");
            }

            // With several signal definitions the single curve is replicated; for example, three
            // definitions give three entries. Single() relies on ToAcousticalCurves returning
            // exactly one curve. Enumerable.Repeat yields the same instance each time, so all
            // entries share one object. With zero or one definition, the one-element list is
            // returned as is.
            if (simData.SignalDefinitions.Count > 1)
            {
                result = Enumerable.Repeat(result.Single(), simData.SignalDefinitions.Count).ToList();
            }

            return result;

        }

        /// <summary>
        /// Applies the audiogram's explicit Spectrum conversion and reuses the Spectrum overload.
        /// </summary>
        private static List<AcousticalCurve> ToAcousticalCurves(Audiogram audiogram)
        {
            return ToAcousticalCurves((Spectrum)audiogram);
        }

        /// <summary>
        /// Wraps the spectrum in a PhaseSpectrum tagged dB and Aided, and returns it as the only
        /// element of a new list.
        /// </summary>
        private static List<AcousticalCurve> ToAcousticalCurves(Spectrum spectrum)
        {
            var result = new List<AcousticalCurve>();
            var acousticalCurve = new AcousticalCurve()
            {
                Values = new PhaseSpectrum(spectrum),
                Unit = AcousticalUnit.dB,
                EnvironmentType = SimulationEnvironmentType.Aided
            };

            result.Add(acousticalCurve);

            return result;
        }
    }
}
