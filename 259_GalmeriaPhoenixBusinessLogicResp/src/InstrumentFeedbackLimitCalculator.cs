/*
 * Produces the instrument feedback limit curve for one side and program by simulating the device
 * on a modified copy of the session. On that copy it unlinks programs, sets the side's adaptation
 * manager to manual mode, drives the feedback gain and MPO trimmers to their matrix maximum and
 * resets phone attenuation to its default. Input signals from the injected generator are then
 * converted to hearing-instrument input for the chosen simulation environment. They pass through
 * the injected device simulation and are transformed into gain or output curves, depending on the
 * response meta type. Each intermediate result is logged under the calculator's sensor name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.AudiologyService;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    /// <summary>
    /// Exported as one shared ICurveCalculator instance, so each call keeps its data in locals; the
    /// two readonly fields are only assigned in the constructor.
    /// </summary>
    [Export(typeof(ICurveCalculator), IsSingleton = true)]
    internal class InstrumentFeedbackLimitCalculator : ICurveCalculator, ILoggable
    {
        private readonly IAcousticalTransformation acousticalEngine;
        private readonly TrimmerExecutor trimmerExecutor;

        /// <summary>
        /// Serves both as the calculator's Name and as the tag on every sensor log of intermediate
        /// signals and curves.
        /// </summary>
        private const string SensorName = "InstrumentFeedbackLimitCalculator";
        public string Name { get => SensorName; }

        /// <summary>
        /// Gets an array of supported curve types
        /// </summary>
        public CurveType[] CurveTypes { get; } = new[] { CurveType.InstrumentFeedbackLimit };

        /// <summary>
        /// Gets an array of supported response meta types
        /// </summary>
        public ResponseMetaType[] ResponseMetaTypes { get; } = new[] { ResponseMetaType.Gain, ResponseMetaType.Output };

        /// <summary>
        /// Gets an array of supported simulation environments
        /// </summary>
        public SimulationEnvironmentType[] SimulationEnvironmentTypes { get; } = new SimulationEnvironmentType[]
        {
            SimulationEnvironmentType.Testbox711,
            SimulationEnvironmentType.Testbox2cc,
            SimulationEnvironmentType.Kemar711,
            SimulationEnvironmentType.Insitu,
            SimulationEnvironmentType.Kemar711Occluded,
            SimulationEnvironmentType.SkullSimulator,
            SimulationEnvironmentType.InsituAidedBC,
            SimulationEnvironmentType.InsituInternal,
            SimulationEnvironmentType.Field,
        };

        /// <summary>
        /// Gets logging instance
        /// </summary>
        public ILogging Logging { get; private set; }

        /// <summary>
        /// Logging is an optional import and stays null when no logger is supplied.
        /// </summary>
        [ImportingConstructor]
        public InstrumentFeedbackLimitCalculator(
            IAcousticalTransformation acousticalEngine,
            TrimmerExecutor trimmerExecutor,
            [Instance(IsOptional = true)] ILogging<InstrumentFeedbackLimitCalculator> logging = null)
        {
            this.acousticalEngine = acousticalEngine;
            this.trimmerExecutor = trimmerExecutor;
            Logging = logging;
        }

        public List<AcousticalCurve> CalculateCurve(
            SessionData session,
            CurveSpecificData simData,
            CurveCalculatorInjectedFunctions fcns)
        {
            // These guards run before any copy or trimmer work, and each one reports a missing
            // value as an ArgumentNullException.
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            if (simData == null)
            {
                throw new ArgumentNullException(nameof(simData));
            }

            if (fcns.GenerateInputSignals == null)
            {
                throw new ArgumentNullException(nameof(fcns));
            }

            if (fcns.SimulateDevice == null)
            {
                throw new ArgumentNullException(nameof(fcns));
            }

            // Only the feedback limit curve is handled, and any other curve type raises
            // NotImplementedException before the session is copied.
            if (simData.CurveType != CurveType.InstrumentFeedbackLimit)
            {
                throw new NotImplementedException($"Instrument Feedback Limit Calculator: Curve Type [{simData.CurveType}] not supported.");
            }

            StrictSide side = simData.Side;

            // sessionCopy is what the trimmer changes are built on and what SimulateDevice
            // receives, while the caller's session is still read for FittingControlState and
            // ClientData.
            SessionData sessionCopy = session.Copy();
            var acousticalCurves = new List<AcousticalCurve>();

            // Turns the program slot into the ProgramId that both ExecuteChange calls target.
            ProgramId program = fcns.ProgramSlotToProgramId(simData.Program, session.FittingControlState);

            // Set trimmers to make it possible to get extreme result
            var trimmerParameter = CreateTrimmerParameter(sessionCopy);
            // Adaptation is set to manual on the parameter before the trimmer changes run, so both
            // ExecuteChange calls receive the already-modified HISystemConfiguration.
            DisableAutomaticAdaptation(trimmerParameter, side);

            // First pushes the feedback gain and MPO trimmers to their matrix maximum, then
            // returns phone attenuation to its default, both for the same program and side.
            trimmerExecutor.ExecuteChange(program, side, trimmerParameter, TrimmerLocatorActionProvider.GetMatrixMaxTrimmerAction, TrimmerLocatorActionProvider.GetFeedbackGainAndMPOLocator);
            trimmerExecutor.ExecuteChange(program, side, trimmerParameter, TrimmerLocatorActionProvider.GetPhoneAttenuationToDefaultTrimmerAction, TrimmerLocatorActionProvider.GetPhoneAttenuationLocator);

            // The patient check comes after the trimmer changes, so a missing ClientData or
            // ClinicalPatient throws only once the copy has been modified.
            if (session.ClientData == null || session.ClientData.ClinicalPatient == null) throw new ArgumentException("Invalid clinical patient");
            var clinicalPatient = DataConverters.ToClinicalPatientData(session.ClientData.ClinicalPatient);

            var inputSignals = fcns.GenerateInputSignals(simData);
            this.Log().Sensor(inputSignals, SensorName);

            // Gain and Output take the same three steps and differ only in the result name and the
            // final transformation; any other meta type skips both and returns an empty list.
            if (simData.ResponseMetaType == ResponseMetaType.Gain)
            {
                HearingInstrumentInputSignal[] hearingInstrumentInput = acousticalEngine.CalculateHIInputSignal(simData.SimulationEnvironment, clinicalPatient, inputSignals.ToArray(), simData.GainResultName);
                this.Log().Sensor(hearingInstrumentInput, SensorName);

                HearingInstrumentOutputSignal[] hearingInstrumentOutput = fcns.SimulateDevice(sessionCopy, hearingInstrumentInput, simData.Side, simData.Program);
                this.Log().Sensor(hearingInstrumentOutput, SensorName);

                // CalculateGain receives both the original input signals and the simulated output,
                // and its curves are appended in the order it returns them.
                AcousticalTransferFunction[] calculatedACOS = acousticalEngine.CalculateGain(simData.SimulationEnvironment, clinicalPatient, inputSignals.ToArray(), hearingInstrumentOutput, simData.GainResultName);
                acousticalCurves.AddRange(calculatedACOS);
                this.Log().Sensor(calculatedACOS, SensorName);
            }
            else if (simData.ResponseMetaType == ResponseMetaType.Output)
            {
                var acousticalInput = acousticalEngine.CalculateHIInputSignal(simData.SimulationEnvironment, clinicalPatient, inputSignals.ToArray(), simData.OutputResultName);
                this.Log().Sensor(acousticalInput, SensorName);

                var hearingInstrumentOutput = fcns.SimulateDevice(sessionCopy, acousticalInput, simData.Side, simData.Program);
                this.Log().Sensor(hearingInstrumentOutput, SensorName);

                var calculatedACOS = acousticalEngine.CalculateOutput(simData.SimulationEnvironment, clinicalPatient, inputSignals.ToArray(), hearingInstrumentOutput, simData.OutputResultName);
                acousticalCurves.AddRange(calculatedACOS);
                this.Log().Sensor(calculatedACOS, SensorName);
            }

            return acousticalCurves;
        }

        /// <summary>
        /// Finds the first general unit named AdaptationManagerGlobal for the given side and sets
        /// its Mode string value to Manual. Name matching is exact and case-sensitive, and if the
        /// unit or its Mode entry is missing, nothing changes and no error is raised.
        /// </summary>
        private static void DisableAutomaticAdaptation(TrimmerParameter trimmerParameter, StrictSide side)
        {
            var sideHIProdRegsGeneralUnits = trimmerParameter.HISystemConfiguration.HIProdRegs.Value(side).GeneralUnits;

            var adaptionManagerGlobal = sideHIProdRegsGeneralUnits.FirstOrDefault(e => e.Name.Equals("AdaptationManagerGlobal"));
            if (adaptionManagerGlobal != null)
            {
                var adaptationManagerGlobalMode = adaptionManagerGlobal.StringValue.FirstOrDefault(e => e.Name.Equals("Mode"));
                if (adaptationManagerGlobalMode != null)
                {
                    adaptationManagerGlobalMode.Value = "Manual";
                }
            }
        }

        /// <summary>
        /// Read-only rules are ignored here, whereas the frequency-lowering change in
        /// InstrumentResponseCalculator keeps them by setting IgnoreReadOnlyRules to false.
        /// </summary>
        private static TrimmerParameter CreateTrimmerParameter(SessionData session)
        {
            return new TrimmerParameter(session)
            {
                AreProgramsLinked = false, // This is needed as a programs are linked in session, to be able to select one (and not the other) program is unlinked
                IgnoreReadOnlyRules = true
            };
        }
    }
}
