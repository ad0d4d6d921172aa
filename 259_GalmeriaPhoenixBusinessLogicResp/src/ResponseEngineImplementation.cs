/*
 * Computes simulated response curves (gain, output and input/output) for one side and program of a
 * fitting session. Each public entry point checks the request and packs it into a
 * CurveSpecificData. It then hands that to the first curve calculator that matches. The calculator
 * calls back into this class through injected functions to build input signals, run the device
 * simulation, map program slots and gather results. Every returned curve is then unit-converted,
 * smoothed and, where configured, fitted to a broadband grid. Calculator order comes from the
 * configuration and is fixed once at construction, with calculators of unknown names dropped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Syrora.AudiologyService;
// using Syrora.AudiologyService.Types;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
// using Galmeria.Phoenix.BusinessLogic.CoreTypes;
// using Galmeria.Phoenix.BusinessLogic.Extensions;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.ResponseEngine.Extensions;
// using Galmeria.Phoenix.BusinessLogic.SharedTypes;
// using Galmeria.Phoenix.BusinessLogic.SharedTypes.Hipc;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Extensions.Collections;
// using Galmeria.Phoenix.QuantityTypes;
using InputSource = Galmeria.Phoenix.BusinessLogic.InputSource;
using Spectrum = Galmeria.Phoenix.Spectrum;
using System.Globalization;

namespace Galmeria.Phoenix.BusinessLogic.ResponseEngine
{
    /// <summary>
    /// Exported as a singleton, so the sorted calculator list and the injected callbacks built in
    /// Initialize are shared by all callers for the lifetime of the composition.
    /// </summary>
    [Export(typeof(IResponseEngine), IsSingleton = true)]
    public class ResponseEngineImplementation : IResponseEngine, ILoggable
    {
        private readonly ResponseEngineConfigurationFactory configurationFactory;

        /// <summary>
        /// Lazy, so the simulation facade is only resolved the first time a device or
        /// technical-program simulation actually runs.
        /// </summary>
        private readonly Lazy<IDeviceSimulationManagerFacade> deviceSimulationManagerFacade;
        /// <summary>
        /// Searched in array order when a signal is generated; the first generator listing the
        /// requested stimuli type is used.
        /// </summary>
        private readonly ISignalGenerator[] signalGenerators;
        private readonly IAcousticalTransformation acousticalTransformationEngine;
        /// <summary>
        /// Kept as a list because Initialize sorts it into configured order and trims unknown
        /// calculators from its end; CalculateResponse then relies on that order.
        /// </summary>
        private readonly List<ICurveCalculator> curveCalculators;

        /// <summary>
        /// Read once from the factory in the constructor; smoothing, predefined levels, grids and
        /// result names are all taken from this one instance.
        /// </summary>
        private readonly IResponseEngineConfiguration configuration;

        /// <summary>
        /// Holds the delegates handed to every curve calculator; filled in by Initialize and
        /// unchanged afterwards.
        /// </summary>
        private CurveCalculatorInjectedFunctions curveCalculatorFcts;

        public ILogging Logging { get; private set; }

        /// <summary>
        /// Sensor channel name used both to test whether sensor logging is on and to tag the logged
        /// signals.
        /// </summary>
        private const string SensorName = "ResponseEngineImplementation";

        /// <summary>
        /// The configuration must be assigned before Initialize runs, because sorting the
        /// calculators reads its CurveCalculatorNames.
        /// </summary>
        [ImportingConstructor]
        internal ResponseEngineImplementation(
            ResponseEngineConfigurationFactory configurationFactory,
            Lazy<IDeviceSimulationManagerFacade> deviceSimulationManagerFacade,
            ISignalGenerator[] signalGenerators,
            IAcousticalTransformation acousticalTransformationEngine,
            ICurveCalculator[] curveCalculators,
            [Instance(IsOptional = true)] ILogging<ResponseEngineImplementation> logging = null)
        {
            Logging = logging;

            this.configurationFactory = configurationFactory;

            this.deviceSimulationManagerFacade = deviceSimulationManagerFacade;
            this.signalGenerators = signalGenerators;
            this.acousticalTransformationEngine = acousticalTransformationEngine;

            // The array is copied into a list so it can be sorted and shortened in place without
            // touching the injected array.
            this.curveCalculators = curveCalculators.ToList();

            configuration = this.configurationFactory.Configuration;

            Initialize();
        }

        /// <summary>
        /// Initializes the configuration
        /// </summary>
        private void Initialize()
        {
            // Collects each distinct calculator name not found in the configuration, so it is
            // warned about once and counted once for removal.
            List<string> unknownCurveCalculators = new List<string>();

            // Orders calculators by their position in CurveCalculatorNames; a name missing from
            // the list gets int.MaxValue, so unknown calculators end up at the back.
            curveCalculators.Sort((cc1, cc2) =>
            {
                Func<string, int> FindIndex = name =>
                {
                    // int.MaxValue marks "not configured" and is what pushes such calculators past
                    // every configured index.
                    int idx = int.MaxValue;
                    for (int i = 0; i < configuration.CurveCalculatorNames.Count; i++)
                    {
                        if (configuration.CurveCalculatorNames[i] == name)
                        {
                            idx = i;
                            break;
                        }
                    }

                    // The Contains check keeps the warning to one per name, since the comparer may
                    // be called many times for the same calculator during the sort.
                    if (idx == int.MaxValue && !unknownCurveCalculators.Contains(name))
                    {
                        Logging.Log().Warn("Unknown curve calculator {0} -> remove it", name);
                        unknownCurveCalculators.Add(name);
                    }

                    return idx;
                };

                int idx1 = FindIndex(cc1.Name);
                int idx2 = FindIndex(cc2.Name);
                // Indices are never negative, so the subtraction stays in range; for example index
                // 0 against int.MaxValue gives -int.MaxValue, and two unknowns compare as 0.
                return (idx1 - idx2);
            });
            // Because unknown calculators were sorted to the end, removing one entry from the tail
            // per distinct unknown name trims them off. For example, with two unknown names among
            // five calculators, the last two are removed.
            unknownCurveCalculators.ForEach(uc => curveCalculators.RemoveAt(curveCalculators.Count()-1));

            // The callbacks below are how curve calculators reach back into this engine; they must
            // be set before any response is requested.
            curveCalculatorFcts.GenerateInputSignals = GenerateInputSignals;
            curveCalculatorFcts.SimulateDevice = (sess, inSigs, side, prog) => SimulateDevice(sess, inSigs, side, prog);
            // Technical programs go straight to the simulation facade, without the sensor logging
            // that SimulateDevice adds around normal programs.
            curveCalculatorFcts.SimulateTechnicalProgram = (sess, inSigs, side, technicalMode) =>
            {
                return deviceSimulationManagerFacade.Value.SimulateTechnicalProgram(sess, inSigs, side, technicalMode);
            };
            curveCalculatorFcts.ProgramSlotToProgramId = ProgramSlotToProgramId;
            curveCalculatorFcts.CollectCalculatedResults = CollectCalculatedResults;
        }

        /// <summary>
        /// Gain curves always use tone stimuli at an undefined free-field angle and dB units.
        /// isInsertionGain only affects which gain result name is chosen when the configuration
        /// names none.
        /// </summary>
        public AcousticalCurve[] GetGainResponse(
            SessionData sessionData,
            SignalDefinition[] signalDefinition,
            CurveType curveType,
            SimulationEnvironmentType environmentType,
            BroadbandGrid broadbandGrid,
            StrictSide side,
            ProgramSlot program,
            bool isInsertionGain = false,
            bool applySmoothing = true)
        {
            GenerateLogWithContext(
                                    () => this.Log().IsDebugEnabled,
                                    s => this.Log().Debug(s),
                                    null, null, null,
                                    "->GetGainResponse");

            // A plain CurveSpecificData (not the input/output subtype) makes FillCurveSpecificData
            // take the gain/output branch, which needs the passed signal definitions.
            var curveSpecificData = new CurveSpecificData();

            CurveSpecificData simData = FillCurveSpecificData(curveSpecificData, sessionData, signalDefinition: signalDefinition,
                                                                null, StimuliType.Tone, FreeFieldAngle.Undefined,
                                                                curveType, environmentType, broadbandGrid, side, program,
                                                                ResponseMetaType.Gain, AcousticalUnit.Db, isInsertionGain);

            // Finds the matching calculator and runs the simulation; returns one raw curve per
            // signal definition before unit conversion and smoothing.
            AcousticalCurve[] responses = CalculateResponse(simData, sessionData);

            // Raw curves that come back empty become null slots in the result instead of stopping
            // the whole call.
            var result = ProcessResponse(responses, simData, sessionData, applySmoothing, side);
            GenerateLogWithContext(
                                    () => this.Log().IsDebugEnabled,
                                    s => this.Log().Debug(s),
                                    null, null, null,
                                    "<- GetGainResponse");
            return result;
        }

        /// <summary>
        /// Output curves carry the caller's requested unit; when the calculator returns another
        /// one, ProcessResponse converts it or throws.
        /// </summary>
        public AcousticalCurve[] GetOutputResponse(
            SessionData sessionData,
            SignalDefinition[] signalDefinition,
            CurveType curveType,
            SimulationEnvironmentType environmentType,
            BroadbandGrid broadbandGrid,
            StrictSide side,
            ProgramSlot program,
            AcousticalUnit acousticalUnit,
            bool applySmoothing = true)
        {
            GenerateLogWithContext(
                                    () => this.Log().IsDebugEnabled,
                                    s => this.Log().Debug(s),
                                    null, null, null,
                                    "->GetOutputResponse");

            var curveSpecificData = new CurveSpecificData();

            // isInsertionGain is false here; for output curves only the output result name is
            // used.
            CurveSpecificData simData = FillCurveSpecificData(curveSpecificData,
                                                                    sessionData,
                                                                    signalDefinition: signalDefinition,
                                                                    null,
                                                                    StimuliType.Tone,
                                                                    FreeFieldAngle.Undefined,
                                                                    curveType,
                                                                    environmentType,
                                                                    broadbandGrid,
                                                                    side,
                                                                    program,
                                                                    ResponseMetaType.Output,
                                                                    acousticalUnit,
                                                                    false);

            AcousticalCurve[] responses = CalculateResponse(simData, sessionData);

            var result = ProcessResponse(responses, simData, sessionData, applySmoothing, side);
            GenerateLogWithContext(
                                    () => this.Log().IsDebugEnabled,
                                    s => this.Log().Debug(s),
                                    null, null, null,
                                    "<- GetOutputResponse");
            return result;
        }

        /// <summary>
        /// Unlike the other two entry points, this takes frequencies instead of signal definitions.
        /// The signal definitions are built from the configured default input level grid, one per
        /// level.
        /// </summary>
        public AcousticalCurve[] GetInputOutputResponse(SessionData sessionData,
                                                        double[] frequencies,
                                                        StimuliType stimuliType,
                                                        FreeFieldAngle stimuliIncidentAngle,
                                                        CurveType curveType,
                                                        SimulationEnvironmentType environmentType,
                                                        BroadbandGrid broadbandGrid,
                                                        StrictSide side,
                                                        ProgramSlot program,
                                                        AcousticalUnit acousticalUnit,
                                                        bool applySmoothing = true)
        {
            GenerateLogWithContext(
                                    () => this.Log().IsDebugEnabled,
                                    s => this.Log().Debug(s),
                                    null, null, null,
                                    "->GetInputOutputResponse");


            // The input/output subtype is what routes FillCurveSpecificData, GenerateInputSignals
            // and CollectCalculatedResults into their I/O branches.
            var curveSpecificInputOutputData = new CurveSpecificInputOutputData();

            // Passing null signal definitions is fine here, because the I/O branch builds its own
            // from the input level grid.
            CurveSpecificData simData = FillCurveSpecificData(curveSpecificInputOutputData, sessionData, null, frequencies,
                                                                stimuliType, stimuliIncidentAngle, curveType, environmentType,
                                                                broadbandGrid, side, program, ResponseMetaType.InputOutput,
                                                                acousticalUnit, isInsertionGain: false);

            AcousticalCurve[] responses = CalculateResponse(simData, sessionData);

            var result = ProcessResponse(responses, simData, sessionData, applySmoothing, side);
            GenerateLogWithContext(
                                    () => this.Log().IsDebugEnabled,
                                    s => this.Log().Debug(s),
                                    null, null, null,
                                    "<- GetInputOutputResponse");
            return result;
        }

        /// <summary>
        /// Selects the first calculator, in configured order, whose Match accepts the environment,
        /// meta type and curve type, and returns its curves as an array.
        /// </summary>
        private AcousticalCurve[] CalculateResponse(CurveSpecificData curveData, SessionData sessionData)
        {
            GenerateLogWithContext(
                                    () => this.Log().IsDebugEnabled,
                                    s => this.Log().Debug(s),
                                    sessionData.SessionId, curveData.Side, curveData.Program,
                                    "Calculate responses {0}/{1} -> environment {2}",
                                    () => curveData.ResponseMetaType,
                                    () => curveData.CurveType,
                                    () => curveData.SimulationEnvironment.EnvironmentType);

            // Because the list was sorted in Initialize, a calculator listed earlier in the
            // configuration wins when several match the same request.
            var calc = curveCalculators.FirstOrDefault(cc => cc.Match(curveData.SimulationEnvironment.EnvironmentType,
                                                                                  curveData.ResponseMetaType,
                                                                                  curveData.CurveType));

            // No matching calculator is a caller error; the message names all three keys that were
            // used for the lookup.
            if (calc == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "No curve calculator for EnvironmentType '{0}' / ResponseMetaType '{1}' / CurveType '{2}' found", curveData.SimulationEnvironment.EnvironmentType, curveData.ResponseMetaType, curveData.CurveType));
            }

            // The calculator receives the injected callbacks, so signal generation, simulation and
            // I/O result collection all run inside this call.
            var responses = calc.CalculateCurve(sessionData, curveData, curveCalculatorFcts).ToArray();

            GenerateLogWithContext(
                                    () => this.Log().IsDebugEnabled,
                                    s => this.Log().Debug(s),
                                    sessionData.SessionId, curveData.Side, curveData.Program,
                                    "Responses calculated {0}/{1} -> environment {2}",
                                    () => curveData.ResponseMetaType,
                                    () => curveData.CurveType,
                                    () => curveData.SimulationEnvironment.EnvironmentType);

            return responses;
        }

        /// <summary>
        /// Post-processes each raw curve in order: unit conversion, smoothing with sensor logs
        /// before and after, optional broadband grid change, then a copy into the result array at
        /// the same index.
        /// </summary>
        private AcousticalCurve[] ProcessResponse(AcousticalCurve[] calcCurves, CurveSpecificData curveData, SessionData sessionData, bool applySmoothing, StrictSide side)
        {
            int count = calcCurves.Count();
            // The result has the same length as the input; entries skipped below stay null, so
            // callers must expect null curves.
            var result = new AcousticalCurve[count];

            for (int i = 0; i < count; i++)
            {
                var output = calcCurves[i];

                // A curve with no frequencies counts as failed simulation; it is logged and
                // skipped, not thrown.
                if (output?.Values?.Frequencies == null || output.Values.Frequencies.Length == 0)
                {
                    // The signal definition is looked up with the same index, as the calculator
                    // returns one curve per signal definition; input/output curves, one per I/O
                    // frequency, use the first.
                    var signalDefinition = curveData.SignalDefinitions[curveData.ResponseMetaType == ResponseMetaType.InputOutput ? 0 : i];
                    Logging.Error(String.Format(CultureInfo.InvariantCulture, "Error by simulating response curve {0}/{1}/{2}/{3}/{4} -> no curve returned",
                                                                                        signalDefinition.StimuliType,
                                                                                        signalDefinition.FreeFieldAngle,
                                                                                        signalDefinition.Stimulus,
                                                                                        curveData.ResponseMetaType,
                                                                                        curveData.CurveType));
                    continue;
                }

                // Runs before smoothing, so smoothing and grid changes always work on values
                // already in the requested unit.
                if (ConvertOutputUnitIfRequested(ref output, curveData, sessionData, curveData.AcousticalUnit))
                {
                    this.Log().Info("Curve Conversion :'{0}' => '{1}'", curveData.AcousticalUnit, output.Unit);
                }

                GenerateLogWithContext(
                                        () => this.Log().IsSensorEnabled(SensorName),
                                        s => this.Log().Sensor(output.Values, SensorName, s),
                                        sessionData.SessionId, curveData.Side, curveData.Program, "Result before smoothing");

                // Changes output.Values in place, so the "after smoothing" sensor log below sees
                // the smoothed data.
                SmoothCurve(curveData.ResponseMetaType, curveData.CurveType, output, applySmoothing);

                GenerateLogWithContext(
                                        () => this.Log().IsSensorEnabled(SensorName),
                                        s => this.Log().Sensor(output.Values, SensorName, s),
                                        sessionData.SessionId, curveData.Side, curveData.Program, "Result after smoothing");

                // Whether the broadband grid may be applied depends on the stimuli type of the
                // matching signal definition, plus the curve and meta type.
                if (configuration.CanModifyBroadBandGrid(curveData.SignalDefinitions[curveData.ResponseMetaType == ResponseMetaType.InputOutput ? 0 : i].StimuliType, curveData.CurveType, curveData.ResponseMetaType))
                {
                        var instrumentSelection = sessionData.InstrumentSelection.Value(side);
                        output.Values.ModifyBroadbandGrid(configuration, curveData.BroadbandGrid, curveData.ResponseMetaType, instrumentSelection.InstrumentKey);
                }
                // The stored curve is a new AcousticalCurve built from output, not the
                // calculator's object itself.
                result[i] = new AcousticalCurve(output);
            }
            return result;
        }

        /// <summary>
        /// Builds the input signals that the calculator feeds into the device simulation. Gain and
        /// output requests get one generated signal per signal definition. Input/output requests
        /// get one flat spectrum per input level over grid frequencies around the requested I/O
        /// frequencies.
        /// </summary>
        private List<InputSignal> GenerateInputSignals(CurveSpecificData simData)
        {
            Func<SignalDefinition, InputSignal> InputSignalFactory = sd =>
            {
                bool  optionalHas;
                // The configuration can define a level for this curve, meta type and stimuli type.
                // The out flag says whether it is an offset or a replacement.
                double? optionalValue = configuration.GetPredefinedLevel(simData.CurveType, simData.ResponseMetaType, sd.StimuliType, out optionalHas);

                if (optionalValue != null)
                {
                    double? newStimuli = configuration.GetPredefinedLevel(simData.CurveType, simData.ResponseMetaType, sd.StimuliType, out optionalHas);
                    // An offset is added to the requested stimulus; for example, a stimulus of 65
                    // with an offset of 5 becomes 70. Otherwise the stimulus is replaced by the
                    // configured level.
                    if (optionalHas)
                    {
                        sd.Stimulus += newStimuli.Value;
                        this.Log().Debug("Offset value found, offsetting stimuli by: " + newStimuli.Value.ToString(CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        sd.Stimulus = newStimuli.Value;
                        GenerateLogWithContext(
                                                () => this.Log().IsInfoEnabled,
                                                s => this.Log().Info(s),
                                                null, simData.Side, simData.Program,
                                                "Overwrite stimuli according to configuration {0}/{1}/{2} {3}->{4}",
                                                () => simData.CurveType, () => simData.ResponseMetaType, () => sd.StimuliType, () => sd.Stimulus, () => newStimuli.Value);
                    }
                }
                // The first generator that supports the stimuli type builds the main signal; if no
                // generator supports it, the request fails with an ArgumentException.
                ISignalGenerator sigGen = signalGenerators.FirstOrDefault(sgd => sgd.StimuliTypes.Contains(sd.StimuliType));

                if (sigGen == null)
                {
                    throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Not supported stimuli type {0}", sd.StimuliType));
                }

                // The main input source comes from the instrument and the program template, which
                // FillCurveSpecificData resolved earlier.
                InputSource mainSource = configuration.GetProgramBasedInputSource(simData.SimulationEnvironment.InstrumentKey, simData.ProgramTemplate);
                this.Log().Debug(String.Format(CultureInfo.InvariantCulture, "Found matching input source {0} based on program template {1}",
                                                                    mainSource, simData.ProgramTemplate));

                // Only a main signal is filled; the other source stays Undefined with no signal.
                // OriginMainSignalDefinition keeps the (possibly offset) definition, so the level
                // can be recovered later.
                var signal = new InputSignal
                {
                    MainSource = mainSource,
                    MainSignal = sigGen.GenerateSignal(sd, simData.SimulationEnvironment.EnvironmentType, simData.SimulationEnvironment.InstrumentKey),
                    OriginMainSignalDefinition = sd,
                    OtherSource = InputSource.Undefined,
                    OtherSignal = null,
                    OriginOtherSignalDefinition = null
                };

                GenerateLogWithContext(
                                        () => this.Log().IsSensorEnabled(SensorName),
                                        s => this.Log().Sensor(signal, SensorName, s),
                                        null, simData.Side, simData.Program, "InputSignal {0}@{1}", () => sd.StimuliType, () => sd.Stimulus);
                return signal;
            };

            List<InputSignal> inputSignals = new List<InputSignal>();

            // Gain and output requests map definitions to signals one to one and in order, which
            // ProcessResponse depends on when it pairs curves with definitions by index.
            if (simData.ResponseMetaType != ResponseMetaType.InputOutput)
            {
                foreach (var sd in simData.SignalDefinitions)
                {
                    inputSignals.Add(InputSignalFactory(sd));
                }
                return inputSignals;
            }

            // An InputOutput meta type with the base data class is rejected, because the I/O
            // frequencies are only stored on the subtype.
            CurveSpecificInputOutputData ioSimData = simData as CurveSpecificInputOutputData;
            if (ioSimData == null)
            {
                throw new InvalidOperationException("Response Meta Type is wrong in this context (Input Output signal generation).");
            }

            // Any() throws on a null frequency array and returns false on an empty one; both stop
            // the I/O calculation.
            if (!ioSimData.IOFrequencies.Any())
            {
                throw new InvalidOperationException("Input Output curve cannot be calculated without a valid frequencies definition.");
            }

            List<double> freqsToCalc = new List<double>();

            // Each requested frequency adds one grid frequency when it lies on the grid, or its
            // two bracketing (or nearest edge) grid frequencies otherwise. For example, 1500
            // between grid points 1000 and 2000 adds both.
            for (int idx = 0; idx < ioSimData.IOFrequencies.Length; ++idx)
            {
                var freqs = FindNearestStandardFrequencies(ioSimData.IOFrequencies[idx]);
                freqsToCalc.AddRange(freqs);
            }

            // Frequencies from all requested points are merged and sorted ascending; a grid point
            // reached from two requests appears twice.
            double[] finalFrequencies = freqsToCalc.OrderBy(x => x).ToArray();

            // One signal per input level, all on the same frequency axis; the level becomes a flat
            // value across every frequency.
            foreach (var sd in ioSimData.SignalDefinitions)
            {
                InputSignal signal = new InputSignal
                {
                    MainSource = InputSource.InSitu,
                    MainSignal = new AcousticalSignal
                    {
                        EnvironmentType = ioSimData.SimulationEnvironment.EnvironmentType,
                        Name = AcousticalSignalName.Input,
                        Unit = AcousticalUnit.Db,
                        Values = new PhaseSpectrum()
                    },
                    OriginMainSignalDefinition = sd,
                    OtherSource = InputSource.Undefined,
                    OtherSignal = null,
                    OriginOtherSignalDefinition = null
                };
                signal.MainSignal.Values.Frequencies = finalFrequencies;
                var values = new List<double>();
                // Every frequency gets the same value, the input level of this definition; for
                // example, a level of 50 over three frequencies gives 50, 50, 50.
                values.AddRange(Enumerable.Repeat(sd.Stimulus, finalFrequencies.Length));
                signal.MainSignal.Values.Values = values.ToArray();
                var phases = new List<double>();
                // Phases are all zero, one per frequency, so the spectrum's three arrays stay the
                // same length.
                phases.AddRange(Enumerable.Repeat(0d, finalFrequencies.Length));
                 signal.MainSignal.Values.Phases = phases.ToArray();
                inputSignals.Add(signal);
            }

            return inputSignals;
        }

        /// <summary>
        /// Looks up the program's template by id; an unknown id is logged and thrown as an
        /// ArgumentException instead of returning null.
        /// </summary>
        private string GetProgramTemplate(ProgramConfiguration programConfiguration, ProgramId programId)
        {
            var programSetup = programConfiguration[programId];
            if (programSetup != null)
                return programSetup.ProgramTemplate;

            this.Log().Error("GetProgramTemplate: wrong programId {0}", programId);
            throw new ArgumentException("ToProgramTemplate: wrong programId");
        }

        /// <summary>
        /// Passed to calculators as the result-collection callback. Gain and output results pass
        /// through unchanged. I/O results are reshaped into one curve per requested frequency that
        /// maps input level to output level.
        /// </summary>
        private List<AcousticalCurve> CollectCalculatedResults(CurveSpecificData simData, List<InputSignal> inputSignals, List<AcousticalCurve> computedCurves)
        {
            if (simData.ResponseMetaType != ResponseMetaType.InputOutput)
            {
                return computedCurves;
            }

            var ioSimData = simData as CurveSpecificInputOutputData;
            // The number of default input levels equals the number of signals built in the I/O
            // branch of FillCurveSpecificData, so it indexes both inputSignals and computedCurves
            // in the same order.
            int numInputLevels = configuration.DefaultInputLevelGrid.Count;
            var res = new List<AcousticalCurve>();

            for (int idx = 0; idx < ioSimData.IOFrequencies.Length; ++idx)
            {
                // Metadata such as unit and environment is copied from the first computed curve;
                // only the values are replaced below.
                var ioResult = new AcousticalCurve(computedCurves[0]);

                // In this curve the Frequencies array holds input levels (the x axis) and Values
                // holds the output at one fixed frequency; phases are not set.
                var values = new PhaseSpectrum
                {
                    Frequencies = new double[numInputLevels],
                    Values = new double[numInputLevels]
                };

                for (int inputIdx = 0; inputIdx < numInputLevels; ++inputIdx)
                {
                    // For example, with levels 50 and 80 and a requested 1000, the curve gets the
                    // points (50, output of curve 0 at 1000) and (80, output of curve 1 at 1000).
                    values.Frequencies[inputIdx] = inputSignals[inputIdx].OriginMainSignalDefinition.Stimulus;
                    double freq = ioSimData.IOFrequencies[idx];
                    // GetValue reads the output at the exact requested frequency from a curve
                    // simulated on the grid frequencies that bracket it.
                    values.Values[inputIdx] = computedCurves[inputIdx].Values.GetValue(freq);
                }

                ioResult.Values = values;

                res.Add(ioResult);
            }

            return res;
        }

        /// <summary>
        /// Wraps the facade simulation with optional sensor logging of every input and output
        /// signal, each numbered by its index.
        /// </summary>
        private HearingInstrumentOutputSignal[] SimulateDevice(SessionData sessionData, HearingInstrumentInputSignal[] inputSignals, StrictSide side, ProgramSlot program)
        {
            // The sensor check is done once and reused, so the loops are skipped entirely when
            // sensor logging is off.
            bool isSensorEnabled = this.Log().IsSensorEnabled(SensorName);

            // Log free inputs
            if (isSensorEnabled)
            {
                for (int i = 0; i < inputSignals.Length; i++)
                {
                    // The lambda captures i, but GenerateLogWithContext calls it right away, so it
                    // logs the signal at the current index.
                    GenerateLogWithContext(
                                            () => isSensorEnabled,
                                            s => this.Log().Sensor(inputSignals[i], SensorName, s),
                                            sessionData.SessionId, side, program, "DeviceInputSignal #{0}", () => i);
                }
            }

            // Resolves the Lazy facade on first use and returns its output signals unchanged.
            var outputSignals = deviceSimulationManagerFacade.Value.Simulate(sessionData, inputSignals, side, program);

            // Log free outputs
            if (isSensorEnabled)
            {
                for (int i = 0; i < outputSignals.Length; i++)
                {
                    GenerateLogWithContext(
                                            () => isSensorEnabled,
                                            s => this.Log().Sensor(outputSignals[i], SensorName, s),
                                            sessionData.SessionId, side, program, "DeviceOutputSignal #{0}", () => i);
                }
            }

            return outputSignals;
        }

        /// <summary>
        /// Smooths the curve in place according to the configuration for this meta and curve type;
        /// only moving average actually changes values.
        /// </summary>
        private void SmoothCurve(ResponseMetaType responseMetaType, CurveType curveType, AcousticalCurve output, bool applySmoothing)
        {
            // Callers that pass applySmoothing false get the raw simulated values.
            if (!applySmoothing)
            {
                this.Log().Warn("Smoothing disabled -> assume usage from Phoenix Scripting Tool (PST)");
                return;
            }

            // check data for smoothing
            var data = configuration.GetSmoothingConfiguration(responseMetaType, curveType);

            // Undefined is logged and treated the same as None, so no smoothing happens.
            if (data.Type == SmoothingType.Undefined)
            {
                this.Log().Warn("Undefined smoothing -> assume None!");
                data.Type = SmoothingType.None;
            }

            // RemSpecific needs no work at this point and returns like None.
            if (data.Type == SmoothingType.None || data.Type == SmoothingType.RemSpecific)
            {
                // nothing to do more
                return;
            }

            // Any other type is logged as an error and left unsmoothed instead of throwing.
            if (data.Type != SmoothingType.MovingAverage)
            {
                this.Log().Error("Unknown smoothing {0} -> assume None!", data.Type);
                return;
            }

            // A MovingAverage type is expected to come with a SmoothingDataMovingAverage; the cast
            // throws if it does not.
            SmoothingDataMovingAverage maData = (SmoothingDataMovingAverage)data;
            // A zero window width would average nothing, so the curve is left as is.
            if (maData.WindowWidth == 0)
            {
                return;
            }

            // MovingAverage works against the default frequency grid; a false result is only
            // warned about and the curve keeps whatever values it has, with the warning giving
            // both frequency counts.
            if (!output.Values.MovingAverage(maData, configuration.DefaultFrequencies))
            {
                this.Log().Warn("Moving Average Calculation not happy, check parameters and frequency grid, current frequency count is {0} and should be {1}", output.Values.Frequencies.Count(), configuration.DefaultFrequencies.Count);
            }
        }

        /// <summary>
        /// Returns true and replaces opCurve when the units differ and conversion is possible.
        /// Returns false when the units already match. Throws for any other mismatch.
        /// </summary>
        private bool ConvertOutputUnitIfRequested(ref AcousticalCurve opCurve, CurveSpecificData curveData, SessionData session, AcousticalUnit opUnit)
        {
            bool res = false;

            if (opCurve.Unit != opUnit)
            {
                // Only output curves in Spl or Db can be converted; a mismatched unit on a gain or
                // I/O curve, or in any other unit, throws.
                if (curveData.ResponseMetaType == ResponseMetaType.Output &&
                    (opCurve.Unit == AcousticalUnit.Spl || opCurve.Unit == AcousticalUnit.Db))
                {
                    var sig = new AcousticalSignal()
                    {
                        EnvironmentType = opCurve.EnvironmentType,
                        Name = curveData.OutputResultName,
                        Unit = opCurve.Unit,
                        Values = opCurve.Values
                    };

                    // The curve is wrapped as a single acoustical signal and converted using the
                    // session's patient data and simulation environment; only the first converted
                    // signal is used.
                    var convertedSignal = acousticalTransformationEngine.ConvertHearingLoss(curveData.SimulationEnvironment, session.ClientData.ClinicalPatient.ToClinicalPatientData(), new AcousticalSignal[] { sig }).First();
                    opCurve = convertedSignal;
                    res = true;
                }
                else
                {
                    // The message names the unit that was found along with the meta and curve
                    // type, to show which request could not be served.
                    throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Incompatible unit '{0}' for ResponseMetaType '{1}' and CurveType '{2}'", opCurve.Unit, curveData.ResponseMetaType, curveData.CurveType));
                }
            }
            return res;
        }

        /// <summary>
        /// Checks the session and request, builds the simulation environment and result names, and
        /// fills curveSpecificData. Gain and output requests use the passed signal definitions. I/O
        /// requests build one definition per default input level and also store the requested
        /// frequencies.
        /// </summary>
        private CurveSpecificData FillCurveSpecificData(CurveSpecificData curveSpecificData, SessionData session,
                                                                SignalDefinition[] signalDefinition,
                                                                double[] frequencies,
                                                                StimuliType stimuliType, FreeFieldAngle freeFieldAngle,
                                                                CurveType curveType, SimulationEnvironmentType simulationEnvironment,
                                                                BroadbandGrid broadbandGrid, StrictSide side,
                                                                ProgramSlot program, ResponseMetaType responseMetaType, AcousticalUnit acousticalUnit, bool isInsertionGain = false)
        {
            // Every later step reads the instrument selection for this side, so a missing
            // selection stops the request early.
            if (session.InstrumentSelection == null || !session.InstrumentSelection.HasSide(side))
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "No instrument selection for side {0}", side));
            }

            InstrumentSelectionData instrumentSelect = session.InstrumentSelection.Value(side);
            // An instrument with no acoustic options is rejected before any simulation is set up.
            if (instrumentSelect.InstrumentKey.GetAcousticOptions() == null)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Invalid acoustics on side {0}", side));
            }

            string rationale = null;
            // Only a defined program slot needs a valid program entry; its rationale name goes
            // into the simulation environment.
            if (program != ProgramSlot.Undefined)
            {
                var programId = ProgramSlotToProgramId(program, session.FittingControlState);
                if (instrumentSelect.Programs == null || instrumentSelect.Programs[programId] == null)
                {
                    throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Invalid program {0}", program));
                }

                rationale = instrumentSelect.Programs[programId].RationaleName;
            }
            // An undefined environment is rejected because calculator matching depends on the
            // environment type.
            if (simulationEnvironment == SimulationEnvironmentType.Undefined)
            {
                throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Undefined simulation environment for ResponseMetaType '{0}' / CurveType '{1}'", responseMetaType, curveType));
            }

            // The vent is always modelled as not temporarily closed here, and the
            // acoustics-verified flag is copied from the selection.
            var simEnv = new SimulationEnvironment
            {
                EnvironmentType = simulationEnvironment,
                TemporaryClosedVent = false,
                InstrumentKey = instrumentSelect.InstrumentKey,
                FittingRationaleName = rationale,
                Side = side,
                AcousticsVerified = instrumentSelect.AcousticsVerified
            };

            AcousticalTransferFunctionName gainName;
            AcousticalSignalName outputName;
            // Configured names take priority; otherwise defaults come from the meta type and the
            // insertion-gain flag.
            GetAcousticalResultName(responseMetaType, curveType, out gainName, out outputName, isInsertionGain);
            curveSpecificData.GainResultName = gainName;
            curveSpecificData.OutputResultName = outputName;

            // The template is looked up from the side's program configuration;
            // GenerateInputSignals later uses it to choose the main input source.
            string programTemplate = GetProgramTemplate(session.InstrumentSelection.Value(side).Programs, ProgramSlotToProgramId(program, session.FittingControlState));

            curveSpecificData.ProgramTemplate = programTemplate;

            // The runtime type of the passed object decides the branch; the I/O entry point is the
            // only caller that passes the subtype.
            var ioCurveSpecificData = curveSpecificData as CurveSpecificInputOutputData;

            if (ioCurveSpecificData == null)
            {
                // A null array makes Any throw ArgumentNullException, and an empty array gives the
                // explicit message below.
                if (!signalDefinition.Any())
                {
                    throw new ArgumentException("For calculation of gain / output response curves, a valid signal definition has to be passed.");
                }
                
                // Default behaviour

                curveSpecificData.AddSignalDefinition(simEnv, signalDefinition, responseMetaType, curveType, side, program, broadbandGrid, acousticalUnit);
                return (curveSpecificData);
            }

            // As with signal definitions, a null frequency array throws from Any and an empty one
            // throws the message below.
            if (!frequencies.Any())
            {
                throw new ArgumentException("For calculation of I/O curves, a valid frequencies definition has to be passed.");
            }
            // The default input level grid sets the number of I/O simulations; each level becomes
            // the stimulus of one definition.
            var inputLevels = configuration.DefaultInputLevelGrid.ToArray();
            int noInputLevels = inputLevels.Length;
            SignalDefinition[] sigDefs = new SignalDefinition[noInputLevels];

            // Every definition shares the caller's stimuli type and free-field angle and differs
            // only in level.
            for (int idx=0; idx < noInputLevels; idx++)
            {
                var sigDef = new SignalDefinition
                {
                    FreeFieldAngle = freeFieldAngle,
                    StimuliType = stimuliType,
                    Stimulus = inputLevels[idx]
                };
                sigDefs[idx] = sigDef;
            }

            ioCurveSpecificData.AddSignalDefinition(simEnv, sigDefs, responseMetaType, curveType, side, program, broadbandGrid, acousticalUnit);
            // Stored as given; GenerateInputSignals later maps them onto grid frequencies, and
            // CollectCalculatedResults builds one curve per entry.
            ioCurveSpecificData.AddIOFrequencies(frequencies);

            return (ioCurveSpecificData);
        }

        /// <summary>
        /// Produces the gain and output result names for the request, preferring the configuration
        /// and otherwise falling back to fixed defaults by meta type.
        /// </summary>
        private void GetAcousticalResultName(ResponseMetaType metaType, CurveType curveType,  out AcousticalTransferFunctionName gainName, out AcousticalSignalName outputName, bool isInsertionGain = false)
        {
            gainName = AcousticalTransferFunctionName.Undefined;
            outputName = AcousticalSignalName.Undefined;

            // When the configuration supplies names, both out values come from it and the fallback
            // below is skipped.
            bool hasConfigResult = configuration.GetAcousticalResultName(metaType, curveType, out gainName, out outputName);

            if (hasConfigResult)
            {
                return;
            }

            // The fallback sets only one of the two names; the other keeps whatever the
            // configuration call left in it.
            switch (metaType)
            {
                // Input/Output meta type is actually reusing the same outputName
                // as we simply cant deduce the correct measure type from the response
                // meta type since it processes the same quantity

                case ResponseMetaType.InputOutput:
                case ResponseMetaType.Output:
                    outputName = AcousticalSignalName.KsOutput;
                    break;

                // Gain defaults to ReGain, or InsGain when insertion gain was requested.
                case ResponseMetaType.Gain:
                    if (!isInsertionGain)
                    {
                        gainName = AcousticalTransferFunctionName.ReGain;
                    }
                    else
                    {
                        gainName = AcousticalTransferFunctionName.InsGain;
                    }
                    break;

                default:
                    throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Response meta type '{0}' not yet supported", metaType.ToString()));
            }
        }

        /// <summary>
        /// Maps a program slot to a concrete program id; the active-program slot resolves through
        /// the session's fitting control state.
        /// </summary>
        private static ProgramId ProgramSlotToProgramId(ProgramSlot program, FittingControlState fitCtrlState)
        {
            switch (program)
            {
                // The active program is only known through the fitting control state, so a null
                // state is an error for this slot only.
                case ProgramSlot.ActiveProgram:
                    if (fitCtrlState == null)
                    {
                        throw new ArgumentException("Invalid fitting control state");
                    }
                    return fitCtrlState.ActiveProgram;
                case ProgramSlot.P1: return ProgramId.P1;
                case ProgramSlot.P2: return ProgramId.P2;
                case ProgramSlot.P3: return ProgramId.P3;
                case ProgramSlot.P4: return ProgramId.P4;
                case ProgramSlot.TV: return ProgramId.TV;
                // The remote microphone slot maps to the first remote microphone program.
                case ProgramSlot.RemoteMic: return ProgramId.RemoteMic1;
                case ProgramSlot.DAIAndMic: return ProgramId.DAIAndMic;
                case ProgramSlot.DAI: return ProgramId.DAI;
                // Slot C is the program AutoFit fits (the first).
                case ProgramSlot.ProgramSlotC: return ProgramId.P1;

                // Invalid case:
                default:
                    // Undefined and every slot not listed above end here with
                    // InvalidEnumArgumentException.
                    throw new InvalidEnumArgumentException("program", (int)program, typeof(ProgramSlot));
            }
        }

        /// <summary>
        /// Formats and writes one log line tagged with session, side and program. Message arguments
        /// are passed as lambdas so they are only evaluated when the level is enabled.
        /// </summary>
        private static void GenerateLogWithContext(Func<bool> fctIsEnabled, Action<string> fctLog, string sessionId, StrictSide? side, ProgramSlot? program, string logMessage, params Func<object>[] args)
        {
            try
            {
                // Checked first, so neither the prefix nor the argument lambdas are evaluated when
                // the log level is off.
                if (!fctIsEnabled())
                {
                    return;
                }
                // Only the last six characters of the session id are shown. An id shorter than six
                // characters makes Substring throw, the catch swallows it, and the line is not
                // written.
                string session = sessionId != null ? sessionId.Substring(sessionId.Length - 6) : "-";

                // For example, session id "…abc123" with no side or program gives the prefix
                // "['abc123'] "; a side and program add their names after commas.
                string prefix = String.Format(CultureInfo.InvariantCulture, "['{0}'{1}{2}] ", session, side.HasValue ? "," + side : "", program.HasValue ? "," + program : "");
                // With params and no extra arguments the array is empty, not null, so that path
                // still formats the message through the first branch with no arguments.
                if (args != null)
                {
                    object[] argsComputed = args.Select(f =>
                    {
                        return f();
                    }).ToArray();
                    // Prefix and message are joined before formatting, so braces in the prefix
                    // would also be read as placeholders.
                    fctLog(String.Format(CultureInfo.InvariantCulture, prefix + logMessage, argsComputed));
                }
                else
                {
                    fctLog(String.Format(CultureInfo.InvariantCulture, prefix + logMessage));
                }
            }
            catch (Exception)
            {
                // we don't care about logging errors
            }
        }

        /// <summary>
        /// Interpolation/Extrapolation depending on the stimuli value being inside/outside the frequency grid
        /// </summary>
        /// <param name="stimuli">Stimuli value to adjust to the standard frequency grid</param>
        /// <returns>Associated frequencies in the standard (2/3/9) frequency grid</returns>
        private double[] FindNearestStandardFrequencies(double stimuli)
        {
            // The grid must hold at least two frequencies, since the edge cases below return two
            // neighbouring grid points.
            var defaultFrequencies = configuration.DefaultFrequencies;
            var stimuliComparer = new DoubleComparer(1);

            // For example, with grid 250, 500, 1000, a requested 100 returns 250 and 500.
            if (stimuliComparer.Compare(stimuli, defaultFrequencies[0]) < 0)
            {
                // Extrapolation for values below: First point is before the first one in the default frequency grid
                return new double[] { defaultFrequencies[0], defaultFrequencies[1] };
            }
            // With the same grid, a requested 2000 returns 500 and 1000.
            if (stimuliComparer.Compare(stimuli, defaultFrequencies[defaultFrequencies.Count-1]) > 0)
            {
                // Extrapolation for values after the last point
                return new double[] { defaultFrequencies[defaultFrequencies.Count-2], defaultFrequencies[defaultFrequencies.Count-1] };
            }

            // Walks the grid upward and stops at the first point that is equal or greater. For
            // example, 700 returns 500 and 1000, and 500 returns just 500.
            for (int idx = 0; idx < defaultFrequencies.Count; idx++)
            {
                double curFreq = defaultFrequencies[idx];
                int comp = stimuliComparer.Compare(stimuli, curFreq); // result <0 if stimuli less than freq, 0 if == and > 0 if greater than
                // An exact match (as judged by DoubleComparer) needs only one grid frequency.
                if (comp == 0)
                {
                    return new double[] { curFreq };
                }
                // A negative comparison cannot happen at index 0, because values below the first
                // grid point already returned above, so idx - 1 is always valid here.
                if (comp < 0)
                {
                     // Nope, this means that stimuli is not greater anymore compared to curFreq, and as we started from the beginning of the list
                    // therefore stimuli is between the previous freq and the frequency in the default Freq list
                    return new double[] { defaultFrequencies[idx - 1], curFreq };
                }
            }

            // For a value inside the grid range the loop always returns before this point, since
            // the last grid point compares equal or greater.
            return null;
        }
    }
}
