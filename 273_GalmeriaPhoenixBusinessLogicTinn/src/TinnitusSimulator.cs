using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Syrora.MpConfig;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.TinnitusEngine
{
    /// <summary>
    /// Simulates the hearing instrument output for a tinnitus signal.
    /// </summary>
    [Export(typeof(TinnitusSimulator), IsSingleton = false)]
    public class TinnitusSimulator
    {
        private readonly IQueryConstantsModel constantsModel;
        private readonly IDeviceSimulationManagerFacade simulationManager;
        private readonly IAcousticalTransformation acousticalTransformation;

        /// <summary>
        /// Overall level in dB SPL that the tinnitus input spectrum is scaled to, and also the
        /// stimulus level given in the signal definition.
        /// </summary>
        private const double VeryLowSignal = -100; // dBSPL

        /// <summary>
        /// The key to use a speech spectrum in a certain <see cref="HearingDeviceConfiguration"/>.
        /// </summary>
        private const string NormalSpeechKey = "ASTHI.K_Speech_High";

        private static PhaseSpectrum mainSignalSpectrum;

        private static HearingDeviceConfiguration mainSignalConfiguration;

        [ImportingConstructor]
        public TinnitusSimulator(IQueryConstantsModel constantsModel, IDeviceSimulationManagerFacade simulationManager, IAcousticalTransformation acousticalTransformation)
        {
            this.constantsModel = constantsModel;
            this.simulationManager = simulationManager;
            this.acousticalTransformation = acousticalTransformation;
        }

        /// <summary>
        /// Produces the tinnitus input signal for the given instrument.
        /// </summary>
        /// <returns>The hearing instrument input signal.</returns>
        private HearingInstrumentInputSignal GetInputSignal(HipcConfiguration instrument)
        {
            // -- produce the input signal
            HearingInstrumentInputSignal currentInput = new HearingInstrumentInputSignal
            {
                MainSource = InputSource.Microphone,
                MainSignal = new AcousticalSignal
                {
                    EnvironmentType = SimulationEnvironmentType.InsituConstantsHigh,
                    Name = AcousticalSignalName.TinnitusSignal,
                    Unit = AcousticalUnit.dBSPL,
                    Values = GetMainSignalSpectrum(instrument)
                },
                OriginMainSignalDefinition = new SignalDefinition
                {
                    FreeFieldAngle = 0,
                    StimuliType = StimuliType.TinnitusSignal,
                    Stimulus = VeryLowSignal
                },
                OtherSource = InputSource.Undefined,
                OtherSignal = null,
                OriginOtherSignalDefinition = null,
                MicInletFront = null,
                MicInletRear = null
            };
            return currentInput;
        }

        /// <summary>
        /// Builds the in-situ environment with the vent always treated as open; this is the same
        /// environment type as the main signal.
        /// </summary>
        private static SimulationEnvironment GetInsituSimulationEnvironment(InstrumentSelectionData instrument, StrictSide side, string rationale)
        {
            SimulationEnvironment environment = new SimulationEnvironment
            {
                EnvironmentType = SimulationEnvironmentType.InsituConstantsHigh,
                FittingRationaleName = rationale,
                Side = side,
                InstrumentKey = instrument.InstrumentKey,
                TemporaryClosedVent = false,
                AcousticsVerified = instrument.AcousticsVerified
            };

            return environment;
        }

        /// <summary>
        /// SimulateTinnitus
        /// </summary>
        /// <param name="sessionData"></param>
        /// <param name="side"></param>
        /// <param name="program"></param>
        /// <returns></returns>
        public HearingInstrumentOutputSignal SimulateTinnitus(SessionData sessionData, StrictSide side, ProgramSlot program)
        {
            var instrument = sessionData.InstrumentSelection.Value(side);

            // The instrument key picks the speech constant; the spectrum is cached per configuration.
            HearingInstrumentInputSignal currentInput = GetInputSignal(instrument.InstrumentKey);

            return simulationManager.SimulateTinnitus(sessionData, currentInput, side, program);
        }

        /// <summary>
        /// Method for simulating tinnitus for multiple programs.
        /// </summary>
        /// <param name="sessionData">Session data.</param>
        /// <param name="side">Side.</param>
        /// <param name="programs">Programs to simulate for.</param>
        /// <returns>Simulated signals.</returns>
        public HearingInstrumentOutputSignal[] SimulateTinnitus(SessionData sessionData, StrictSide side, ProgramSlot[] programs)
        {
            var instrument = sessionData.InstrumentSelection.Value(side);

            var currentInput = GetInputSignal(instrument.InstrumentKey);
            // One input per program, all pointing at the same signal object, so the manager gets
            // arrays of equal length; an empty program array gives an empty input array.
            var currentInputs = new HearingInstrumentInputSignal[programs.Length];
            for (var i = 0; i < currentInputs.Length; i++)
            {
                currentInputs[i] = currentInput;
            }

            return simulationManager.SimulateTinnitusForPrograms(sessionData, currentInputs, side, programs);
        }

        /// <summary>
        /// Calculate the in situ hearing aid output for a tinnitus signal.
        /// </summary>
        /// <returns>The in situ output for the tinnitus signal.</returns>
        /// <param name="sessionData">Session data class object.</param>
        /// <param name="side">Selected side.</param>
        /// <param name="program">Selected program.</param>
        public AcousticalSignal GetShapingLevelInSituOutput(SessionData sessionData, StrictSide side, ProgramSlot program)
        {
            var sessionDataWrapper = new SessionDataWrapper(sessionData, side, program);
            // The shaping-level path converts the free-field input to the instrument input and
            // back to in-ear output, so both conversions need the same environment and the same
            // input array.
            var inputSignal = new InputSignal[]
            {
                GetInputSignal(sessionDataWrapper.Instrument.InstrumentKey)
            };
            var simulationEnvironment = GetInsituSimulationEnvironment(sessionDataWrapper.Instrument, side, sessionDataWrapper.Rationale);

            var hiInputSignals = acousticalTransformation.CalculateHIInputSignal(simulationEnvironment, sessionDataWrapper.Patient, inputSignal, AcousticalSignalName.DesiredMainSignal);

            // Only the first converted input is simulated, matching the single-element input
            // array.
            var hiOutputSignal = simulationManager.SimulateTinnitus(sessionData, hiInputSignals[0], side, sessionDataWrapper.ProgramSlot);

            // The output conversion gets the original input together with the simulated instrument
            // output.
            var result = acousticalTransformation.CalculateOutput(simulationEnvironment, sessionDataWrapper.Patient, inputSignal, new[] { hiOutputSignal }, AcousticalSignalName.DesiredMainSignal);

            return result[0];
        }

        /// <summary>
        /// Gets the main signal spectrum.
        /// </summary>
        /// <remarks>
        /// Signal is selected from the constants specifically for the fitting guide. 
        /// Simulators compare the signal with in-situ signals, in order to calculate a 
        /// single results. The comparison requires that the signals have a similar overall
        /// level. Thus, the spectrum is scaled such that a certain level result with level corrections in place.
        /// </remarks>
        /// <returns></returns>
        private PhaseSpectrum GetMainSignalSpectrum(HipcConfiguration instrument)
        {
            // The spectrum is cached in a static field shared by all instances, and is reloaded
            // whenever the instrument configuration differs from the one it was loaded for.
            var configuration = instrument.ToHearingDeviceConfiguration();
            if (mainSignalSpectrum == null || !Equals(mainSignalConfiguration, configuration))
            {
                Spectrum mainSignalSpectrumOriginal = constantsModel.GetConstant<double[][]>(NormalSpeechKey, configuration).ToSpectrum();
                double[] StandardSpecificationFrequencies = AudiologicalConstants.StandardSpecificationFrequencies;
                mainSignalSpectrum = new PhaseSpectrum(mainSignalSpectrumOriginal.ToFrequencies(StandardSpecificationFrequencies));

                double totalEnergy = 0;
                int nFrequencies = StandardSpecificationFrequencies.Length;
                double[] mainSignalSpectrumValues = mainSignalSpectrum.Values;
                for (int frequencyIndex = 0; frequencyIndex < nFrequencies; frequencyIndex++)
                {
                    // Levels are summed as power (10^(L/10)), not added in dB, so the total is the
                    // overall level of the spectrum across the standard frequencies.
                    totalEnergy += Math.Pow(10, 0.1 * mainSignalSpectrumValues[frequencyIndex]);
                }
                double mainSignalSpectrumLevel = 10 * Math.Log10(totalEnergy);
                // Shift that brings the summed level to exactly VeryLowSignal. Example: three
                // bands at 60 dB sum to 60 + 10·log10(3) ≈ 64.8 dB, so every band is moved by
                // about -164.8 dB, to about -104.8 dB each.
                double increaseLevelBy = VeryLowSignal - mainSignalSpectrumLevel;

                // Phases are set to zeros, one per standard frequency, so the phase array has the
                // same length as the values.
                mainSignalSpectrum.Phases = new double[nFrequencies];
                for (int frequencyIndex = 0; frequencyIndex < nFrequencies; frequencyIndex++)
                {
                    // Edits the array returned by Values in place, so the change only sticks if
                    // that property hands back the spectrum's own array rather than a copy.
                    mainSignalSpectrumValues[frequencyIndex] += increaseLevelBy;
                }
                mainSignalConfiguration = configuration;
            }

            return mainSignalSpectrum;
        }
    }
}
