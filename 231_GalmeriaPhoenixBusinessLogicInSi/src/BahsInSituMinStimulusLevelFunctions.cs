/*
 * Produces the output-noise signal for the minimum stimulus level. A 0 dB SPL pure tone at the
 * standard frequencies becomes a hearing-instrument input, which runs through the device's in-situ
 * lower-bound simulation for the given side and program slot. The configured maximum ambient
 * noise, resampled to the same frequencies, is subtracted from the result to give a dBuN signal.
 * CalculateOutputNoise drives this chain through the private helpers in that order.
 * ConvertToInsituAidedBcInternal and TruncateValues are independent public steps: one converts an
 * output to transducer pressure and the other floors values at a threshold.
 */
using System.Linq;
using System;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine.Configuration;
using Galmeria.Phoenix.Composition;
using Syrora.MpConfig;
using Syrora.AudiologyService;

namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine
{
    [Export(typeof(IInSituMinStimulusLevelFunctions), IsSingleton = true)]
    public sealed class BahsInSituMinStimulusLevelFunctions : IInSituMinStimulusLevelFunctions
    {
        private readonly Lazy<IAcousticalTransformation> acousticalTransformation;
        private readonly Lazy<IInSituAudiometryConfiguration> configuration;
        private readonly Lazy<IDeviceSimulationManagerFacade> deviceSimulation;

        [ImportingConstructor]
        public BahsInSituMinStimulusLevelFunctions(Lazy<IAcousticalTransformation> acousticalTransformation, Lazy<IInSituAudiometryConfiguration> configuration, Lazy<IDeviceSimulationManagerFacade> deviceSimulation)
        {
            this.acousticalTransformation = acousticalTransformation;
            this.configuration = configuration;
            this.deviceSimulation = deviceSimulation;
        }

        /// <summary>
        /// Runs the whole chain in order; each step consumes the previous step's result, so the
        /// order cannot change.
        /// </summary>
        public AcousticalSignal CalculateOutputNoise(SessionData sessionData, StrictSide side, ProgramSlot programSlot, SimulationEnvironment environment)
        {
            var instrumentData = sessionData.InstrumentSelection.Value(side);
            var patient = sessionData.ClientData.ClinicalPatient.ToClinicalPatientData();

            // The test tone and the noise curve both take their frequencies from
            // GetStandardFrequencies, so both signals carry the same frequency list; changing one
            // list without the other would misalign the subtraction.
            var standardFrequencies = this.configuration.Value.GetStandardFrequencies();
            AcousticalTransferFunction maxAmbientNoise = GetMaxAmbientNoise(instrumentData.InstrumentKey);
            
            var pureTone0dBInputSignal = GetPureTone0dBSignal(standardFrequencies);
            var deviceIputSignal = CalculateDeviceInputSignal(environment, patient, pureTone0dBInputSignal);
            var deviceOutputSignal = SimulateDeviceOutputSignal(sessionData, deviceIputSignal, side, programSlot);
            return CalculateOutputNoiseSignal(deviceOutputSignal, maxAmbientNoise);
        }

        public AcousticalSignal ConvertToInsituAidedBcInternal(ClinicalPatientData patient, SimulationEnvironment environment, AcousticalSignal outputSignal)
        {
            // Re-expresses the given output as transducer pressure in the given environment;
            // Single throws unless exactly one signal comes back.
            var newOutputSignal = this.acousticalTransformation.Value.ConvertOutput(
                                                                                    environment, 
                                                                                    patient,
                                                                                    inputSignals: new InputSignal[1], 
                                                                                    sourceOutput: new AcousticalSignal[] { outputSignal }, 
                                                                                    destOutputName: AcousticalSignalName.TransducerPressure
                                                                                    ).Single();

            return newOutputSignal;
        }

        /// <summary>
        /// Floors each value at minThreshold and leaves higher values unchanged: {-15, 5, 20} with
        /// -10 gives {-10, 5, 20}; a null array throws from Select.
        /// </summary>
        public double[] TruncateValues(double[] values, double minThreshold)
        {
            return values.Select(hearingLevel => Math.Max(hearingLevel, minThreshold)).ToArray();
        }

        #region Private methods 

        /// <summary>
        /// Same shape as the 90 dB tone in the max-level functions, but at 0 dB SPL, so the
        /// simulation reflects the device's response to a zero-level input.
        /// </summary>
        private InputSignal GetPureTone0dBSignal(double[] frequencies)
        {
            SignalDefinition purTone0DBSignalDefinition = new SignalDefinition { FreeFieldAngle = FreeFieldAngle.Deg0, StimuliType = StimuliType.PureTone, Stimulus = 0 };
            
            AcousticalSignal pureTone0dBSignal = new AcousticalSignal
            {
                EnvironmentType = SimulationEnvironmentType.FreeFieldDefaultDistance,
                Name = AcousticalSignalName.HIInputLevel,
                Unit = AcousticalUnit.dBSPL,
                Values = new PhaseSpectrum { Frequencies = frequencies, Values = Enumerable.Repeat(purTone0DBSignalDefinition.Stimulus, frequencies.Length).ToArray() }
            };

            InputSignal pureTone0dBInputSignal = new InputSignal() { MainSource = InputSource.InputSignalMicrophone, OriginMainSignalDefinition = purTone0DBSignalDefinition, MainSignal = pureTone0dBSignal, OtherSource = InputSource.Silence };
            return pureTone0dBInputSignal;
        }

        private HearingInstrumentInputSignal CalculateDeviceInputSignal(SimulationEnvironment environment, ClinicalPatientData patient, InputSignal inputSignal)
        {
            // Requests transducer pressure for the single input; Single throws on zero or several
            // results.
            return this.acousticalTransformation.Value.CalculateHIInputSignal(environment, patient, new InputSignal[] { inputSignal }, AcousticalSignalName.TransducerPressure).Single();
        }

        private HearingInstrumentOutputSignal SimulateDeviceOutputSignal(SessionData sessionData, HearingInstrumentInputSignal hearingInstrumentInputSignal, Galmeria.Phoenix.StrictSide side, ProgramSlot programSlot)
        {
            // Uses the lower-bound simulation with the full session and the chosen program slot
            // and returns its output unchanged.
            var warit = this.deviceSimulation.Value.SimulateInSituLowerBounds(sessionData, hearingInstrumentInputSignal, side, programSlot);
            return warit;
        }

        private AcousticalSignal CalculateOutputNoiseSignal(HearingInstrumentOutputSignal hIOutputSignal, AcousticalTransferFunction maxAmbientNoise)
        {
            // Subtracts the ambient-noise transfer function from the simulated output using the
            // types' subtraction operator; only the resulting values are kept.
            AcousticalSignal diff = (AcousticalSignal) hIOutputSignal - maxAmbientNoise;

            // Rebuilds the result so its metadata is set explicitly, whatever the difference
            // carried: free field at default distance, no input signal, external sound pressure or
            // force level name, unit dBuN.
            HearingInstrumentOutputSignal outputNoise = new HearingInstrumentOutputSignal();
            outputNoise.EnvironmentType = SimulationEnvironmentType.FreeFieldDefaultDistance;
            outputNoise.InputSignal = null;
            outputNoise.Name = AcousticalSignalName.HIExternalSoundPressureOrForceLevel;
            outputNoise.Unit = AcousticalUnit.dBuN;
            outputNoise.Values = diff.Values;
            
            return outputNoise;
        }

        private AcousticalTransferFunction GetMaxAmbientNoise(HipcConfiguration instrument)
        {
            double[] standardFrequencies = this.configuration.Value.GetStandardFrequencies();

            // Reads the noise table through the configuration's constant key for this instrument;
            // the double[][] type must match how the constant is stored.
            var atf = this.configuration.Value.GetAudiometryMaxAmbientNoise<double[][]>(instrument);

            Spectrum maxAmbientNoise = atf.ToSpectrum();
            
            // Resamples the table onto the standard frequencies, giving one noise value per
            // test-tone frequency.
            var maxAmbientNoiseValues = maxAmbientNoise.ToFrequencies(standardFrequencies).Values;

            PhaseSpectrum maxAmbientNoiseSpectrum = new PhaseSpectrum 
            {
                Values = maxAmbientNoiseValues,
                Frequencies = standardFrequencies 
            };

            // Marked linear, in dB, and at the same free-field default-distance environment as the
            // 0 dB input signal.
            AcousticalTransferFunction maxAmbientNoiseAcoustics = new AcousticalTransferFunction
            {
                EnvironmentType = SimulationEnvironmentType.FreeFieldDefaultDistance,
                IsLinear = true,
                Unit = AcousticalUnit.dB,
                Values = maxAmbientNoiseSpectrum
            };

            return maxAmbientNoiseAcoustics;
        }

        #endregion
    }
}
