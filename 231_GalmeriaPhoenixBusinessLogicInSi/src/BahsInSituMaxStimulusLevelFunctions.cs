/*
 * Builds and transforms the signals used to bound the maximum in-situ stimulus. These are a flat
 * 90 dB SPL pure-tone input, its conversion to a hearing-instrument input, and a Program2
 * simulation after a delta of 200 is applied to its Gain trimmer. They also include a
 * per-frequency cap from the CACP.BCInsituAudiometryMaxHL constant and conversions from
 * skull-simulator output to transducer pressure or from dBuN to dB HL. The public methods are
 * separate steps whose types chain: GetPureTone90dBDeviceInputSignal yields an InputSignal for
 * CalculateDeviceInput, whose HearingInstrumentInputSignal feeds GetDeviceOutputFromFdsm. The
 * singleton holds only lazily resolved services, so each call works on its own arguments.
 */
using System;
using System.Linq;
using Syrora.AudiologyService;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine.Configuration;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine
{
    [Export(typeof(IInSituMaxStimulusLevelFunctions), IsSingleton = true)]
    public sealed class BahsInSituMaxStimulusLevelFunctions : IInSituMaxStimulusLevelFunctions
    {
        private readonly Lazy<IAcousticalTransformation> acousticalTransformation;
        private readonly Lazy<ITrimmerEngine> trimmerEngine;
        private readonly Lazy<IDeviceSimulationManagerFacade> deviceSimulation;
        private Lazy<IInSituAudiometryConfiguration> configuration;
        private readonly Lazy<IQueryConstantsModel> constantsModel;

        [ImportingConstructor]
        public BahsInSituMaxStimulusLevelFunctions(
            Lazy<IAcousticalTransformation> acousticalTransformation,
            Lazy<ITrimmerEngine> trimmerEngine,
            Lazy<IDeviceSimulationManagerFacade> deviceSimulation,
            Lazy<IInSituAudiometryConfiguration> configuration,
            Lazy<IQueryConstantsModel> constantsModel)
        {
            this.acousticalTransformation = acousticalTransformation;
            this.trimmerEngine = trimmerEngine;
            this.deviceSimulation = deviceSimulation;
            this.configuration = configuration;
            this.constantsModel = constantsModel;
        }

        /// <summary>
        /// Builds a 0° free-field pure tone at 90 dB SPL on every requested frequency, with the
        /// microphone as main source and silence as the other source; for {500, 1000, 2000} the
        /// values are {90, 90, 90}, and an empty array gives an empty spectrum.
        /// </summary>
        public InputSignal GetPureTone90dBDeviceInputSignal(double[] frequencies)
        {
            SignalDefinition purTone90DBSignalDefinition = new SignalDefinition { FreeFieldAngle = FreeFieldAngle.Deg0, StimuliType = StimuliType.PureTone, Stimulus = 90 };

            AcousticalSignal pureTone90dBSignal = new AcousticalSignal
            {
                EnvironmentType = SimulationEnvironmentType.FreeFieldDefaultDistance,
                Name = AcousticalSignalName.HIInputLevel,
                Unit = AcousticalUnit.dBSPL,
                Values = new PhaseSpectrum { Frequencies = frequencies, Values = Enumerable.Repeat(purTone90DBSignalDefinition.Stimulus, frequencies.Length).ToArray() }
            };

            InputSignal pureTone90dBInputSignal = new InputSignal { MainSource = InputSource.InputSignalMicrophone, OriginMainSignalDefinition = purTone90DBSignalDefinition, MainSignal = pureTone90dBSignal, OtherSource = InputSource.Silence };
            return pureTone90dBInputSignal;
        }

        public HearingInstrumentInputSignal CalculateDeviceInput(SimulationEnvironment simEnvironment, ClinicalPatientData patient, InputSignal inputSignal)
        {
            // Wraps the one input in an array and requests transducer pressure; Single throws if
            // the transformation returns zero or several results.
            return this.acousticalTransformation.Value.CalculateHIInputSignal(simEnvironment, patient, new InputSignal[] { inputSignal }, AcousticalSignalName.TransducerPressure).Single();
        }

        public AcousticalSignal GetDeviceOutputFromFdsm(HearingInstrumentInputSignal hearingInstrumentInputSignal, SessionData sessionData, Galmeria.Phoenix.StrictSide side)
        {
            // Trimmer execution and simulation below run on this copy rather than on the caller's
            // session.
            SessionData testSession = sessionData.Copy();

            var trimmerConfigration = new TrimmerParameter(testSession) { AreProgramsLinked = false, IgnoreReadOnlyRules = true };
            trimmerConfigration.HISystemConfiguration.HIProdRegs.Value(side);

            // Targets the Gain trimmer of Program2; the simulation below uses the same slot, so
            // the two must stay in step.
            var maxOutputLocator = new TrimmerLocator(SystemPart.HIPC, side, ProgramSlot.Program2, "Gain", "Gain");
            var trimmerOutput = this.trimmerEngine.Value.GetMatrixTrimmers(trimmerConfigration, maxOutputLocator).Single();
            // Delta is sized from the trimmer's current level count and frequency count with every
            // cell 200; 3 levels by 8 frequencies gives a 3×8 matrix of 200s.
            var trimmerAction = new MatrixTrimmerAction { Locator = maxOutputLocator, Levels = trimmerOutput.Levels, Frequencies = trimmerOutput.Frequencies, CrossoverFrequencies = trimmerOutput.CrossoverFrequencies, Delta = DoubleMatrixExtensions.Create(trimmerOutput.Levels.Length, trimmerOutput.Frequencies.Length, 200) };

            // Execute must run before Simulate so the simulated Program2 output includes the
            // applied delta.
            this.trimmerEngine.Value.Execute(trimmerConfigration, trimmerAction);

            // Cast and Single throw unless the simulation yields exactly one AcousticalSignal.
            var maxOutputlSignal = this.deviceSimulation.Value.Simulate(testSession, new[] { hearingInstrumentInputSignal }, side, ProgramSlot.Program2).Cast<AcousticalSignal>().Single();

            return maxOutputlSignal;
        }

        public AcousticalSignal LimitMfoSkullSimToBcISAMaxHL(AcousticalSignal acousticalSignal, SessionData sessionData, Galmeria.Phoenix.StrictSide side)
        {
            // Looks up the max hearing-level table for the instrument configuration of the given
            // side and turns it into a spectrum.
            Spectrum maxLevels = this.constantsModel.Value.GetConstant<double[][]>("CACP.BCInsituAudiometryMaxHL", sessionData.InstrumentSelection.Value(side).InstrumentKey.ToHearingDeviceConfiguration()).ToSpectrum();
            AcousticalSignal signal = new AcousticalSignal(acousticalSignal);
            // Resamples the table onto the signal's own frequencies (linear interpolation,
            // FirstLast extrapolation), giving one limit per signal frequency in the same order.
            double[] values = SpectrumExtensions.GetValues(maxLevels, SpectrumExtensions.InterpolationMethod.Linear, SpectrumExtensions.ExtrapolationMethod.FirstLast, acousticalSignal.Values.Frequencies).ToArray();
            for (int i = 0; i < acousticalSignal.Values.Frequencies.Length; i++)
            {
                // Each value becomes the lower of level and limit: 70 against a limit of 60
                // becomes 60, while 50 against 60 stays 50.
                signal.Values.Values[i] = Math.Min(acousticalSignal.Values.Values[i], values[i]);
            }

            return signal;
        }

        public AcousticalSignal ConvertOutputSkullSimToOutputInSitu(SimulationEnvironment simulationEnvironment, AcousticalSignal acousticalSignal, ClinicalPatientData clinicalPatient)
        {
            // Converts a skull-simulator output into transducer pressure for the given environment
            // and patient; Single expects exactly one converted signal.
            return this.acousticalTransformation.Value.ConvertOutput(simulationEnvironment, clinicalPatient, inputSignals: new InputSignal[1], sourceOutput: new AcousticalSignal[] { acousticalSignal }, destOutputName: AcousticalSignalName.TransducerPressure).Single();
        }

        public AcousticalSignal ConvertdBuNTodBHL(AcousticalSignal acousticalSignal, SessionData sessionData, StrictSide side)
        {
            var instrumentData = sessionData.InstrumentSelection.Value(side);
            // Conversion environment is the skull simulator for this side, using the side's
            // instrument key, acoustics-verified flag and main-program fitting rationale, with the
            // vent not temporarily closed.
            var simulationEnvironment = new SimulationEnvironment()
            {
                EnvironmentType = SimulationEnvironmentType.SkullSimulator,
                TemporaryClosedVent = false,
                InstrumentKey = instrumentData.InstrumentKey,
                FittingRationaleName = instrumentData.Programs[ProgramId.MainProgram].RationaleName,
                Side = side,
                AcousticsVerified = instrumentData.AcousticsVerified
            };

            // Patient data comes from the session's client record, so the result reflects the
            // session's patient.
            return this.acousticalTransformation.Value.ConvertHearingLoss(simulationEnvironment, sessionData.ClientData.ClinicalPatient.ToClinicalPatientData(), new[] { acousticalSignal }).Single();
        }
    }
}
