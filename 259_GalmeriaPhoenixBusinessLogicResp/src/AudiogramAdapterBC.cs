/*
 * Bone-conduction counterpart of the air-conduction adapter, serving the AudiometryBC environment.
 * CalculateCurve collects the instrument key, fitting rationale name and patient data for the
 * requested side. By curve type, it then asks the processing engine for the bone-conduction curve,
 * with or without the NoCorrection configuration, or builds a flat 0 dB line. Each result becomes
 * a one-element list holding a dB curve tagged Unaided. When there are several signal definitions,
 * that curve is replicated once per definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.AudiologyService;
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    /// <summary>
    /// Extracts the bone conductor Acoustical Curves from the clinical patients audiograms.
    /// </summary>
    [Galmeria.Phoenix.Composition.Export(typeof(ICurveCalculator), IsSingleton = true)]
    internal class AudiogramAdapterBC : ICurveCalculator, Phoenix.ApplicationService.LoggingService.ILoggable
    {
        /// <summary>
        /// Only AudiologicalFrequencies is read from this configuration, for the AcThreshold0 line.
        /// </summary>
        private readonly IResponseEngineConfiguration configuration;
        private readonly IAudiogramProcessingEngineService? audiogramProcessingEngine;

        public string? Name => nameof(AudiogramAdapterBC);

        /// <summary>
        /// Curve types supported/handled by our sensor.
        /// </summary>
        public CurveType[]? CurveTypes { get; } = new CurveType[]
        {
            CurveType.AcAudiogram,
            CurveType.AcAudiogramNonCorrected,
            CurveType.AcThreshold0,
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
        public SimulationEnvironmentType[]? SimulationEnvironmentTypes { get; } = new SimulationEnvironmentType[] { SimulationEnvironmentType.AudiometryBC };

        /// <summary>
        /// Logger instance for our sensor.
        /// </summary>
        public Phoenix.ApplicationService.LoggingService.ILogging? Logging { get; private set; }

        [Galmeria.Phoenix.Composition.ImportingConstructor]
        public AudiogramAdapterBC(
            ResponseEngineConfigurationFactory configurationFactory,
            IAudiogramProcessingEngineService audiogramProcessingEngine,
            [Galmeria.Phoenix.Composition.Instance(IsOptional = true)] Phoenix.ApplicationService.LoggingService.ILogging<AudiogramAdapterBC>? logging = null)
        {
            this.configuration = configurationFactory.Configuration;
            this.audiogramProcessingEngine = audiogramProcessingEngine;
            Logging = logging;
        }

        public List<AcousticalCurve> CalculateCurve(SessionData session, CurveSpecificData simData, CurveCalculatorInjectedFunctions fcns)
        {

            var result = new List<AcousticalCurve>();

            var instKey = session.InstrumentSelection.Value(simData.Side).InstrumentKey;
            var fittingRationaleName = simData.SimulationEnvironment!.FittingRationaleName!;
            var patient = session.ClientData.ClinicalPatient.ToClinicalPatientData();
            // Passed only by AcAudiogramNonCorrected; AcAudiogram calls the same method without
            // it.
            var config = new AudiogramProcessingConfiguration() { ProcessingFlags = AudiogramProcessingEngine.ProcessingFlags.NoCorrection };


            switch (simData.CurveType)
            {
                // Bone conductor --------------------------------------------------------------------------------------
                case CurveType.AcAudiogram:
                    // The curve type names are the same ones the air-conduction adapter handles.
                    // Here both audiogram cases return bone-conduction data, and the environment
                    // type in the metadata decides which adapter matches.
                    result = ToAcousticalCurves(this.audiogramProcessingEngine!.GetNonCorrectedBC(instKey, patient, fittingRationaleName, simData.Side));
                    break;
                case CurveType.AcAudiogramNonCorrected:
                    result = ToAcousticalCurves(this.audiogramProcessingEngine!.GetNonCorrectedBC(instKey, patient, fittingRationaleName, simData.Side, config));
                    break;
                case CurveType.AcThreshold0:
                    // One zero per configured audiological frequency; for example, six frequencies
                    // give six zeros.
                    result = ToAcousticalCurves(new Spectrum
                    {
                        Frequencies = this.configuration.AudiologicalFrequencies.ToArray(),
                        Values = Enumerable.Repeat(0.0, this.configuration.AudiologicalFrequencies.Count).ToArray(),
                    });
                    break;
                // Curve types outside the three listed cases raise NotImplementedException.
                default:
                    throw new System.NotImplementedException($"{nameof(AudiogramAdapterBC)}: Curve Type [{simData.CurveType}] not supported.");
            }

            // Replicates the single curve once per signal definition. Single() relies on exactly
            // one curve, and every entry refers to the same object.
            if (simData.SignalDefinitions.Count > 1)
            {
                result = Enumerable.Repeat(result.Single(), simData.SignalDefinitions.Count).ToList();
            }

            return result;
        }

        private static List<AcousticalCurve> ToAcousticalCurves(Audiogram audiogram)
        {
            return ToAcousticalCurves((Spectrum)audiogram);
        }

        /// <summary>
        /// Same shape as the air-conduction version, but tagged Unaided instead of Aided.
        /// </summary>
        private static List<AcousticalCurve> ToAcousticalCurves(Spectrum spectrum)
        {
            var result = new List<AcousticalCurve>();
            var acousticalCurve = new AcousticalCurve()
            {
                Values = new PhaseSpectrum(spectrum),
                Unit = AcousticalUnit.dB,
                EnvironmentType = SimulationEnvironmentType.Unaided
            };

            result.Add(acousticalCurve);

            return result;
        }
    }
}
