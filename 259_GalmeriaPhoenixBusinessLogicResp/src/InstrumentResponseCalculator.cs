/*
 * Computes standard instrument response curves (gain, output or input/output) by turning generated
 * input signals into hearing-instrument input, simulating the device and transforming the output
 * back into acoustical curves. ITC and ITE measurement curves are computed on a session copy with
 * frequency lowering switched off for the requested program and side. The three technical-program
 * curve types are simulated through SimulateTechnicalProgram in a fixed mode, and every other type
 * through SimulateDevice. The finished curves go to the injected CollectCalculatedResults, and its
 * result is returned.
 */
using System;
using System.Collections.Generic;
using Syrora.AudiologyService;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    /// <summary>
    /// Exported as one shared instance; only the constructor assigns the readonly fields, and each
    /// call keeps its data in locals.
    /// </summary>
    [Export(typeof(ICurveCalculator), IsSingleton = true)]
    internal class InstrumentResponseCalculator : ICurveCalculator, ILoggable
    {
        private readonly IAcousticalTransformation acousticalTransformation;
        private readonly TrimmerExecutor trimmerExecutor;

        private const string SensorName = "InstrumentResponseCalculator";
        public string Name => SensorName;

        /// <summary>
        /// Gets an array of supported curve types
        /// </summary>
        public CurveType[] CurveTypes { get; } = new[]
        {
            CurveType.Null,
            CurveType.Plain,
            CurveType.InputOutput,
            CurveType.AcousticalMeasurementITC,
            CurveType.AcousticalMeasurementITE,
            CurveType.AcousticalMeasurementITCWithTechnicalProgram,
            CurveType.AcousticalMeasurementITEWithTechnicalProgram,
            CurveType.AcousticalMeasurementHCWithTechnicalProgram,
            CurveType.CurveINRLowSound,
            CurveType.CurveINRHighSound,
            CurveType.CurveINRActivation,
        };

        /// <summary>
        /// Gets an array of supported response meta types
        /// </summary>
        public ResponseMetaType[] ResponseMetaTypes { get; } = new[] { ResponseMetaType.Gain, ResponseMetaType.Output, ResponseMetaType.InputOutput };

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
        /// The logger import is optional and stays null when none is provided.
        /// </summary>
        [ImportingConstructor]
        public InstrumentResponseCalculator(
            IAcousticalTransformation acousticalTransformation,
            TrimmerExecutor trimmerExecutor,
            [Instance(IsOptional = true)] ILogging<InstrumentResponseCalculator> logging = null)
        {
            this.acousticalTransformation = acousticalTransformation;
            this.trimmerExecutor = trimmerExecutor;
            Logging = logging;
        }

        public List<AcousticalCurve> CalculateCurve(
            SessionData session,
            CurveSpecificData simData,
            CurveCalculatorInjectedFunctions fcns)
        {
            // The patient is validated before any work; the raw ClinicalPatient is kept and
            // converted afresh with ToClinicalPatientData at each acoustical call.
            if (session.ClientData == null || session.ClientData.ClinicalPatient == null) throw new ArgumentException("Invalid clinical patient");
            var patient = session.ClientData.ClinicalPatient;

            // Starts as the caller's session itself, not a copy. Only ITC and ITE curves replace
            // it with a copy, so every other curve type simulates on the session as passed.
            SessionData sessionCopy = session;
            List<InputSignal> inputSignals;
            // Starts empty, so a meta type other than Gain, Output or InputOutput still reaches
            // the simulation step, just with no input signals.
            HearingInstrumentInputSignal[] hearingInstrumentInput = Array.Empty<HearingInstrumentInputSignal>();
            HearingInstrumentOutputSignal[] hearingInstrumentOutput;
            var acousticalCurves = new List<AcousticalCurve>();

            // Disable frequency lowering if calling calculator for ITC and ITE curves
            if (simData.CurveType == CurveType.AcousticalMeasurementITC || simData.CurveType == CurveType.AcousticalMeasurementITE)
            {
                sessionCopy = session.Copy();
                var side = simData.Side;
                // Unlinking lets the change reach only the requested program; read-only rules stay
                // in force here, unlike in the feedback limit calculator.
                var trimmerParameterFreqLow = new TrimmerParameter(sessionCopy) { AreProgramsLinked = false, IgnoreReadOnlyRules = false}; // This is needed as a programs are linked in session, to be able to select one (and not the other) program is unlinked

                // The program id is resolved only in this branch, because only the
                // frequency-lowering change needs it.
                var program = fcns.ProgramSlotToProgramId(simData.Program, session.FittingControlState);

                trimmerExecutor.ExecuteChange(program, side, trimmerParameterFreqLow,
                    TrimmerLocatorActionProvider.GetFrequencyLoweringEnableToOffTrimmerAction,
                    TrimmerLocatorActionProvider.GetFrequencyLoweringEnableLocator);
            }

            inputSignals = fcns.GenerateInputSignals(simData);
            this.Log().Sensor(inputSignals, SensorName);

            if (simData.ResponseMetaType == ResponseMetaType.Gain)
            {
                hearingInstrumentInput = acousticalTransformation.CalculateHIInputSignal(
                    simData.SimulationEnvironment, DataConverters.ToClinicalPatientData(patient), inputSignals.ToArray(), simData.GainResultName);
            }
            else if (simData.ResponseMetaType == ResponseMetaType.Output || simData.ResponseMetaType == ResponseMetaType.InputOutput)
            {
                hearingInstrumentInput = acousticalTransformation.CalculateHIInputSignal(
                    simData.SimulationEnvironment, DataConverters.ToClinicalPatientData(patient), inputSignals.ToArray(), simData.OutputResultName);
            }

            // The three technical-program curve types are simulated in a fixed TechnicalMode and
            // never use simData.Program. They also skip the frequency-lowering copy above, so they
            // run on the caller's session. Every other type, including the plain ITC and ITE
            // curves, goes through SimulateDevice.
            if(simData.CurveType == CurveType.AcousticalMeasurementITEWithTechnicalProgram)
            {
                hearingInstrumentOutput = fcns.SimulateTechnicalProgram(sessionCopy, hearingInstrumentInput, simData.Side, TechnicalMode.ITE);
            }
            else if(simData.CurveType == CurveType.AcousticalMeasurementHCWithTechnicalProgram)
            {
                hearingInstrumentOutput = fcns.SimulateTechnicalProgram(sessionCopy, hearingInstrumentInput, simData.Side, TechnicalMode.Hearingcross);
            }
            else if (simData.CurveType == CurveType.AcousticalMeasurementITCWithTechnicalProgram)
            {
                hearingInstrumentOutput = fcns.SimulateTechnicalProgram(sessionCopy, hearingInstrumentInput, simData.Side, TechnicalMode.ITC);
            }
            else
            {
                hearingInstrumentOutput = fcns.SimulateDevice(sessionCopy, hearingInstrumentInput, simData.Side, simData.Program);
            }


            // Each branch uses the same result name as the input transform above: GainResultName
            // for Gain, and OutputResultName for Output and InputOutput.
            if (simData.ResponseMetaType == ResponseMetaType.Gain)
            {
                var calculatedACOS = acousticalTransformation.CalculateGain(
                    simData.SimulationEnvironment, DataConverters.ToClinicalPatientData(patient), inputSignals.ToArray(), hearingInstrumentOutput, simData.GainResultName);
                acousticalCurves.AddRange(calculatedACOS);
                // Curves are logged wrapped together with simData.Side, so the log records which
                // side they belong to.
                this.Log().Sensor(new SideSpecificAcousticalCurve() { Curves = calculatedACOS, Side = simData.Side }, SensorName);
            }
            else if (simData.ResponseMetaType == ResponseMetaType.Output || simData.ResponseMetaType == ResponseMetaType.InputOutput)
            {
                var calculatedACOS = acousticalTransformation.CalculateOutput(
                    simData.SimulationEnvironment, DataConverters.ToClinicalPatientData(patient), inputSignals.ToArray(), hearingInstrumentOutput, simData.OutputResultName);
                acousticalCurves.AddRange(calculatedACOS);
                this.Log().Sensor(new SideSpecificAcousticalCurve() { Curves = calculatedACOS, Side = simData.Side }, SensorName);
            }

            // Returns whatever CollectCalculatedResults builds from simData, the input signals and
            // the curves; the curve list is empty when the meta type matched neither branch.
            return fcns.CollectCalculatedResults(simData, inputSignals, acousticalCurves);
        }

        /// <summary>
        /// Gets logging instance
        /// </summary>
        public ILogging Logging { get; private set; }
    }
}
