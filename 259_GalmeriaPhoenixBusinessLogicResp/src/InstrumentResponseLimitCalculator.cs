/*
 * Simulates a hearing instrument's gain or output curve for one side and program, either across
 * its full gain range or at its minimum or maximum response limits. CalculateCurve checks its
 * inputs, copies the session and builds one TrimmerParameter from the copy. It then applies
 * trimmer changes for the requested curve type and forces the adaptation manager to manual mode.
 * The injected GenerateInputSignals, ProgramSlotToProgramId and SimulateDevice functions supply
 * the stimuli, the program id and the device run. IAcousticalTransformation turns the stimuli into
 * instrument input signals and the simulated outputs into curves. Each resulting curve is logged
 * with an XOR hash.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Syrora.AudiologyService;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    /// <summary>
    /// Calculator used for simulations of InstrumentResponseLimits.
    /// </summary>
    [Export(typeof(ICurveCalculator), IsSingleton = true)]
    internal class InstrumentResponseLimitCalculator : ICurveCalculator, ILoggable
    {
        #region CurveCalculator implementations

        /// <summary>
        /// Returns the same constant that tags every sensor log entry written by this calculator.
        /// </summary>
        public string Name
        {
            get { return SensorName; }
        }

        /* These curvetypes are rather similar, as they represent parts of the same curve.
         * CurveType.Gain simulates the entire range of gains (including limits)
         * The other ones simulate each of the limits
         */
        public CurveType[] CurveTypes { get; } = new[]
        {
            CurveType.Gain,
            CurveType.ResponseMin,
            CurveType.ResponseMax
        };

        /// <summary>
        /// ResponseMetaType.InputOutput is not listed here, but CalculateCurve still computes input
        /// signals for it; it then adds no curves, so the result is empty.
        /// </summary>
        public ResponseMetaType[] ResponseMetaTypes { get; } = new[] {ResponseMetaType.Gain,
                                                                      ResponseMetaType.Output};

        public SimulationEnvironmentType[] SimulationEnvironmentTypes { get; } = new []{
            SimulationEnvironmentType.EarSimulator,
            // the coupler and the ear the fitting graph shows its maximum response in
            SimulationEnvironmentType.Testbox2cc,
            SimulationEnvironmentType.Insitu
        };

        /// <summary>
        /// Stays null when no logger is injected, because the constructor parameter is optional.
        /// </summary>
        public ILogging Logging
        {
            get;
            private set;
        }
        /// <summary>
        /// Local backup for the sensor name.
        /// </summary>
        private const string SensorName = "InstrumentResponseLimitCalculator";

        private readonly IAcousticalTransformation acousticalEngine;
        private readonly TrimmerExecutor trimmerExecutor;

        [ImportingConstructor]
        public InstrumentResponseLimitCalculator(
            IAcousticalTransformation acousticalEngine,
            TrimmerExecutor trimmerExecutor,
            [Instance(IsOptional = true)] ILogging<InstrumentResponseLimitCalculator> logging = null)
        {
            this.acousticalEngine = acousticalEngine;
            this.trimmerExecutor = trimmerExecutor;
            Logging = logging;
        }

        /// <summary>
        /// Calculates instrument response values
        /// </summary>
        public List<AcousticalCurve> CalculateCurve(SessionData session, CurveSpecificData simData, CurveCalculatorInjectedFunctions fcns)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }
            if (simData == null)
            {
                throw new ArgumentNullException("simData");
            }
            // Both delegates are called unconditionally later, one to build stimuli and one to run
            // the device, so each is checked up front.
            if (fcns.GenerateInputSignals == null)
            {
                throw new ArgumentNullException("fcns");
            }
            if (fcns.SimulateDevice == null)
            {
                throw new ArgumentNullException("fcns");
            }

            // Rejects any curve type outside CurveTypes before a session copy is made or any
            // trimmer is touched.
            if (CurveType.ResponseMax != simData.CurveType && CurveType.ResponseMin != simData.CurveType && CurveType.Gain != simData.CurveType)
            {
                throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Instrument Response Limit Calculator: Curve Type [{0}] not supported.", simData.CurveType));
            }


            StrictSide side = simData.Side;
            // The trimmer parameter and the device simulation both use workingSession; the
            // program-slot lookup below still reads the caller's session.
            var workingSession = session.Copy();

            var result = new List<AcousticalCurve>();
            // This single parameter object is passed to every trimmer change and to
            // DisableAutomaticAdaptation, so all edits land on the same configuration.
            TrimmerParameter trimmerParameter = CreateTrimmerParameter(workingSession);

            var signalDefintions = fcns.GenerateInputSignals(simData);
            this.Log().Sensor(signalDefintions, SensorName);

            // Maps the requested program slot to a program id using the fitting control state, and
            // every trimmer change targets that id.
            var progSlot = fcns.ProgramSlotToProgramId(simData.Program, session.FittingControlState);
            switch (simData.CurveType)
            {
                // Sets gain and MPO trimmers to their matrix maximum, then returns phone
                // attenuation to its default so it does not shift the limit.
                case CurveType.ResponseMax:
                    trimmerExecutor.ExecuteChange(progSlot, side, trimmerParameter, TrimmerLocatorActionProvider.GetMatrixMaxTrimmerAction, TrimmerLocatorActionProvider.GetGainAndMPOLocator);
                    trimmerExecutor.ExecuteChange(progSlot, side, trimmerParameter, TrimmerLocatorActionProvider.GetPhoneAttenuationToDefaultTrimmerAction, TrimmerLocatorActionProvider.GetPhoneAttenuationLocator);
                    break;
                // Same as ResponseMax but with the matrix minimum, giving the lower limit curve.
                case CurveType.ResponseMin:
                    trimmerExecutor.ExecuteChange(progSlot, side, trimmerParameter, TrimmerLocatorActionProvider.GetMatrixMinTrimmerAction, TrimmerLocatorActionProvider.GetGainAndMPOLocator);
                    trimmerExecutor.ExecuteChange(progSlot, side, trimmerParameter, TrimmerLocatorActionProvider.GetPhoneAttenuationToDefaultTrimmerAction, TrimmerLocatorActionProvider.GetPhoneAttenuationLocator);
                    break;
                case CurveType.Gain:
                    if (ResponseMetaType.Gain == simData.ResponseMetaType)
                    {
                        // Only log a warning if the simulation asks for the gain result.
                        this.Log().Warn(string.Format(CultureInfo.InvariantCulture, "You are requesting a {0} and a {1}: This is a queer and eccentric combination, expect the unexpected", simData.ResponseMetaType, simData.CurveType));
                    }
                    // Only the gain trimmers are pushed to maximum here; MPO trimmers are not
                    // changed, unlike the limit cases.
                    trimmerExecutor.ExecuteChange(progSlot, side, trimmerParameter, TrimmerLocatorActionProvider.GetMatrixMaxTrimmerAction, TrimmerLocatorActionProvider.GetGainLocator);
                    trimmerExecutor.ExecuteChange(progSlot, side, trimmerParameter, TrimmerLocatorActionProvider.GetPhoneAttenuationToDefaultTrimmerAction, TrimmerLocatorActionProvider.GetPhoneAttenuationLocator);
                    break;
                default:
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid gain/curve type constellation, {0} - {1}", simData.CurveType, simData.ResponseMetaType));
            }

            // Runs after the trimmer changes and before SimulateDevice, so the simulated device
            // cannot adapt away from the forced settings.
            DisableAutomaticAdaptation(trimmerParameter, side);

            // A clinical patient is needed for every acoustical transformation below; without one
            // the method throws after the trimmer work is done.
            if (session.ClientData == null || session.ClientData.ClinicalPatient == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid clinical patient"));
            }
            ClinicalPatient clinicalPatient = session.ClientData.ClinicalPatient;
            HearingInstrumentInputSignal[] hiInputSignals = Array.Empty<HearingInstrumentInputSignal>();
            // Gain and output requests use different result names for the same stimuli; any other
            // meta type leaves the input array empty.
            if (simData.ResponseMetaType == ResponseMetaType.Gain)
            {
                hiInputSignals = acousticalEngine.CalculateHIInputSignal(simData.SimulationEnvironment, clinicalPatient.ToClinicalPatientData(),
                                                                         signalDefintions.ToArray(), simData.GainResultName);
            }
            else if (simData.ResponseMetaType == ResponseMetaType.Output || simData.ResponseMetaType == ResponseMetaType.InputOutput)
            {
                hiInputSignals = acousticalEngine.CalculateHIInputSignal(simData.SimulationEnvironment, clinicalPatient.ToClinicalPatientData(),
                                                                         signalDefintions.ToArray(), simData.OutputResultName);
            }

            this.Log().Sensor(hiInputSignals, SensorName);
            // Uses simData.Side and simData.Program directly, while the trimmer changes used the
            // mapped program id.
            var hiOutputSignals = fcns.SimulateDevice(workingSession, hiInputSignals, simData.Side, simData.Program);
            this.Log().Sensor(hiOutputSignals, SensorName);

            // The meta type picks which transformation turns the simulated output into curves;
            // InputOutput matches neither branch and adds nothing.
            if (ResponseMetaType.Gain == simData.ResponseMetaType)
            {
                var gainCurves = acousticalEngine.CalculateGain(simData.SimulationEnvironment, clinicalPatient.ToClinicalPatientData(),
                                                                signalDefintions.ToArray(), hiOutputSignals, simData.GainResultName);
                result.AddRange(gainCurves);
                this.Log().Sensor(gainCurves, SensorName);
            }
            else if (ResponseMetaType.Output == simData.ResponseMetaType)
            {
                var outputCurves = acousticalEngine.CalculateOutput(simData.SimulationEnvironment, clinicalPatient.ToClinicalPatientData(),
                                                                    signalDefintions.ToArray(), hiOutputSignals, simData.OutputResultName);
                result.AddRange(outputCurves);
                this.Log().Sensor(outputCurves, SensorName);
            }

            // Log a hash for each curve result, to track changes in simulation based on initial configuration
            foreach (var acousticalCurve in result)
            {
                // The hash XORs each value scaled by 1000 and truncated, then each frequency
                // truncated. For example, values 1.5 and 2.25 give 1500 XOR 2250 = 3350, and a
                // frequency of 1000 then gives 3350 XOR 1000 = 3838. Order does not matter, and
                // equal terms cancel to zero.
                uint key = 0;
                foreach (var value in acousticalCurve.Values.Values)
                {
                    key = key ^ ((uint)(value * 1000));
                }
                foreach (var value in acousticalCurve.Values.Frequencies)
                {
                    key = key ^ ((uint)(value));
                }

                // Uses the first signal definition's stimulus type, so simData.SignalDefinitions
                // must hold at least one entry.
                this.Log().Info("Hash for {0}-{1}-{2}-{3}-{4}-{5} is {6}",
                                                        simData.CurveType, simData.SignalDefinitions[0].StimuliType, simData.OutputResultName,
                                                        simData.ResponseMetaType, acousticalCurve.Unit, acousticalCurve.EnvironmentType, key);
            }
            return result;
        }

        private static void DisableAutomaticAdaptation(TrimmerParameter trimmerParameter, StrictSide side)
        {
            // Looks in the product registers for the given side only. If the
            // "AdaptationManagerGlobal" unit or its "Mode" string is absent, nothing is changed
            // and no error is raised.
            var generalUnitAdaptationManager =
                    trimmerParameter.HISystemConfiguration.HIProdRegs.Value(side).GeneralUnits.FirstOrDefault(
                        e => e.Name.Equals("AdaptationManagerGlobal"));
            if (generalUnitAdaptationManager != null)
            {
                var generalUnitAdaptationManagerMode = generalUnitAdaptationManager.StringValue.FirstOrDefault(
                    e => e.Name.Equals("Mode"));
                if (generalUnitAdaptationManagerMode != null)
                {
                    generalUnitAdaptationManagerMode.Value = "Manual";
                }
            }
        }

    #endregion
        private static TrimmerParameter CreateTrimmerParameter(SessionData session)
        {
            // Both flags are set on the one parameter that CalculateCurve uses for every trimmer
            // change it makes.
            return new TrimmerParameter(session) { AreProgramsLinked = false, IgnoreReadOnlyRules = true };
        }
    }
}
