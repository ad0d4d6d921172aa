/*
 * Computes response curves for a fitting session and reports which curves the configuration
 * supports. GetResponse reads the session, keeps only the definitions that pass validation against
 * the supported curves for their side and program, and groups compatible definitions into
 * simulation iterations. For each iteration it asks the response engine for acoustical curves,
 * trims each to a frequency range and writes it at the definition's position in the filtered list.
 * A failure inside one iteration is logged and flagged, and the result is then compacted by
 * dropping empty slots. The GetSupportedResponseCurves overloads read configuration, optionally
 * narrowed by the instrument key and program template of the session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ResponseEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;
using System.Globalization;

namespace Galmeria.Phoenix.BusinessLogic.ResponseManager
{
    /// <summary>
    /// Exported as a singleton, so one instance serves every caller; all per-call state lives in
    /// locals, and the fields are only set in the constructor.
    /// </summary>
    [Export("Implementation", typeof(IResponseManager), IsSingleton = true)]
    public class ResponseManagerImplementation : IResponseManager, ILoggable
    {
        /// <summary>
        /// Resolved on first access to Value, which happens in GetResponse and in the side-specific
        /// GetSupportedResponseCurves overloads but not in the session-independent overload.
        /// </summary>
        private readonly Lazy<ISessionStorage> sessionStorage;
        private readonly ResponseManagerConfigurationFactory configurationFactory;
        private readonly IResponseEngine responseEngine;
        private readonly IFrequencyRangeProvider frequencyRangeProvider;
        /// <summary>
        /// Used both as the performance sensor name and as the key checked by IsSensorEnabled
        /// before curves are logged as sensor data.
        /// </summary>
        private const string SensorName = "ResponseManagerImplementation";

        /// <summary>
        /// Left null when no logger is imported, because the optional constructor argument defaults
        /// to null.
        /// </summary>
        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        internal ResponseManagerImplementation(Lazy<ISessionStorage> sessionStorage,
                                               ResponseManagerConfigurationFactory configurationFactory,
                                               IResponseEngine responseEngine,
                                               IFrequencyRangeProvider frequencyRangeProvider,
                                               [Instance(IsOptional = true)]ILogging<ResponseManagerImplementation> logging = null)
        {
            Logging = logging;

            this.sessionStorage = sessionStorage;
            this.configurationFactory = configurationFactory;
            this.responseEngine = responseEngine;
            this.frequencyRangeProvider = frequencyRangeProvider;
        }

        #region Public Methods
        /// <summary>
        /// The session check runs before the argument check, so a session without instruments
        /// returns an empty array even for a null or empty definition list. Definitions that fail
        /// validation are dropped with a warning, not reported as errors.
        /// </summary>
        public ResponseCurve[] GetResponse(string fittingSessionId, ResponseDefinition[] responseDefinition, bool applySmoothing = true)
        {
            using (this.Log().CreatePerformanceSensor(SensorName, "GetResponse"))
            {
                GenerateLogWithContext(() => this.Log().IsDebugEnabled, (s) => this.Log().Debug(s), fittingSessionId, null, null, "->GetResponse", null);

                SessionData session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
                // Covers a missing session, a missing instrument selection and an empty selection
                // alike, all with an empty result.
                if (session?.InstrumentSelection == null || !session.InstrumentSelection.AsEnumerable().Any())
                {
                    return Array.Empty<ResponseCurve>();
                }

                // Check input data
                if (responseDefinition == null || !responseDefinition.Any())
                {
                    throw new ArgumentException("Invalid response definition");
                }

                // Check input data: response definitions
                List<ResponseDefinition> validResponseDefinitions = new List<ResponseDefinition>();
                // Indices used later refer to positions in validResponseDefinitions, not in the
                // caller's array; for definitions [A, B, C] with B unsupported, the result has
                // length 2 and C lands at index 1.
                responseDefinition.ForEach(rd =>
                {
                    // The three-argument overload catches its own errors and returns no responses,
                    // so a bad side or program makes IsValidResponseDefinition find zero matching
                    // nodes and reject the definition.
                    if (IsValidResponseDefinition(rd, GetSupportedResponseCurves(session.SessionId, rd.Side, rd.Program)))
                    {
                        validResponseDefinitions.Add(rd);
                    }
                });

                // Marks that some slot of result may still be null, which triggers
                // CleanResultsAfterError before returning.
                bool exceptionOccurred = false;

                // Create simulation iterations
                ResponseCurve[] result = new ResponseCurve[validResponseDefinitions.Count];
                // Called outside the try below, so an ArgumentException for a missing side or
                // program propagates to the caller instead of being flagged.
                foreach (SimulationIterationData simData in CreateSimulationIterationData(session, validResponseDefinitions))
                {
                    // Log arguments are passed as lambdas so they are evaluated only when debug
                    // logging is enabled.
                    GenerateLogWithContext(() => this.Log().IsDebugEnabled, (s) => this.Log().Debug(s), fittingSessionId, simData.Side, simData.Program, "Calculate responses {0}/{1} -> environment {2}", () => simData.ResponseDefinitions[0].ResponseType, () => simData.CurveType, () => simData.SimulationEnvironment.EnvironmentType);

                    try
                    {
                        // Thrown into the catch below, leaving every slot of this iteration null.
                        if (simData.SimulationEnvironment.EnvironmentType == SimulationEnvironmentType.Undefined)
                        {
                            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Undefined simulation environment for ResponseType '{0}' / CurveType '{1}'", simData.ResponseDefinitions[0], simData.CurveType));
                        }

                        // The curves are expected in the same order as
                        // simData.ResponseDefinitions, since the loop below pairs them by
                        // position.
                        AcousticalCurve[] curvesOfLinearSystem = LoadAcousticalCurves(simData, session, applySmoothing);

                        // An empty curve array skips the iteration and leaves its slots null for
                        // the cleanup step.
                        if (!curvesOfLinearSystem.Any())
                        {
                            exceptionOccurred = true;
                            continue;
                        }

                        // Filters the results to be returned and (avoids multiple responses of the same simulation for equal stimuli)
                        List<AcousticalCurve> curvesOfLinearSystemList = curvesOfLinearSystem.ToList();
                        // Consumes one curve per definition from the front of the list; if the
                        // engine returned fewer curves than definitions, First throws and the
                        // catch below leaves the remaining slots empty.
                        for (int index = 0; index < simData.ResponseDefinitionIndex.Count; index++)
                        {
                            AcousticalCurve curveData = curvesOfLinearSystemList.First();
                            curvesOfLinearSystemList.RemoveAt(0);

                            // A curve without frequencies leaves its slot null, while later
                            // definitions of the same iteration are still processed.
                            if (curveData?.Values?.Frequencies == null || curveData.Values.Frequencies.Length == 0)
                            {
                                exceptionOccurred = true;
                                continue;
                            }

                            var resDef = simData.ResponseDefinitions[index];
                            // The range depends on response, curve and stimuli type plus the
                            // program's rationale name, which is null when the definition's
                            // program is Undefined.
                            var frequencyRange = frequencyRangeProvider.GetFrequencyRange(resDef.ResponseType, resDef.CurveType, resDef.StimuliType, simData.SimulationEnvironment.FittingRationaleName);
                            var  interpolatedSpectrumToBroadband = frequencyRangeProvider.ApplyFrequencyRange(curveData.Values, frequencyRange);
                            // ResponseDefinitionIndex maps the definition back to its position in
                            // validResponseDefinitions, so results keep the filtered input order
                            // even though iterations group definitions differently.
                            result[simData.ResponseDefinitionIndex[index]] = new ResponseCurve()
                            {
                                Curve = SpectrumToArrayOfPoints(interpolatedSpectrumToBroadband),
                                Definition = simData.ResponseDefinitions[index]
                            };
                        }
                    }
                    catch (Exception ex)
                    {
                        // One failing iteration does not stop the loop; slots already written by
                        // this iteration before the exception are kept.
                        exceptionOccurred = true;
                        string msg = string.Format(CultureInfo.InvariantCulture, "Exception by simulating response curve {0}/{1} -> no curve returned", simData.ResponseDefinitions[0].ResponseType, simData.CurveType);
                        this.Log().Error(string.Format(CultureInfo.InvariantCulture, msg, Array.Empty<object>()), ex);
                    }

                    GenerateLogWithContext(() => this.Log().IsDebugEnabled, (s) => this.Log().Debug(s), fittingSessionId, simData.Side, simData.Program, "Responses calculated {0}/{1} -> environment {2}", () => simData.ResponseDefinitions[0].ResponseType, () => simData.CurveType, () => simData.SimulationEnvironment.EnvironmentType);
                }

                // Without any flagged failure every slot has been written, so the array is
                // returned as it is.
                ResponseCurve[] toReturn = result;
                if (exceptionOccurred)
                {
                    // Compaction removes null and empty entries, so after a failure the returned
                    // array can be shorter than the filtered definitions and positions no longer
                    // match them.
                    toReturn = CleanResultsAfterError(result);
                }

                // The outer check avoids walking the results at all when the sensor is off; the
                // inner callback checks the same condition again.
                if (this.Log().IsSensorEnabled(SensorName))
                {
                    foreach (ResponseCurve tmpResponse in toReturn)
                    {
                        // Passes the curve points themselves as the sensor payload, with the
                        // definition fields as the message.
                        GenerateLogWithContext(() => this.Log().IsSensorEnabled(SensorName), (s) => this.Log().Sensor(tmpResponse.Curve, SensorName, s, null), fittingSessionId, tmpResponse.Definition.Side, tmpResponse.Definition.Program, "Curve {0}/{1} with {2}@{3}", () => tmpResponse.Definition.CurveType, () => tmpResponse.Definition.ResponseType, () => tmpResponse.Definition.StimuliType, () => tmpResponse.Definition.Stimuli);
                    }
                }
                GenerateLogWithContext(() => this.Log().IsDebugEnabled, (s) => this.Log().Debug(s), fittingSessionId, null, null, "<- GetResponse", null);

                return toReturn;
            }
        }

        /// <summary>
        /// Ignores the session id and returns everything the configuration supports.
        /// </summary>
        public SupportedResponseCurves GetSupportedResponseCurves(string fittingSessionId)
        {
            this.Log().Debug("GetSupportedResponseCurves");
            return configurationFactory.Configuration.GetSupportedResponseCurves();
        }

        /// <summary>
        /// Never throws: a missing session, instrument selection or side is logged and yields an
        /// empty Responses array.
        /// </summary>
        public SupportedResponseCurves GetSupportedResponseCurves(string fittingSessionId, StrictSide side)
        {
            this.Log().Debug("GetSupportedResponseCurves side '{0}'", side);

            SupportedResponseCurves ret = new SupportedResponseCurves() { Responses = Array.Empty<ResponseTypeNode>() };
            try
            {
                SessionData session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
                if (session.InstrumentSelection == null || !session.InstrumentSelection.HasSide(side))
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "No instrument selection or invalid side {0}", side));
                }

                // A null program template asks the configuration for curves of the instrument
                // regardless of program.
                ret = configurationFactory.Configuration.GetSupportedResponseCurves(session.InstrumentSelection.Value(side).InstrumentKey, null);
            }
            catch (Exception ex)
            {
                this.Log().Error("Error in GetSupportedResponseCurves", ex);
            }

            return ret;
        }

        /// <summary>
        /// Same error handling as the side overload; an Undefined program behaves like that
        /// overload, and any other slot is resolved to a program id and its template, both of which
        /// throw on failure and end up in the catch.
        /// </summary>
        public SupportedResponseCurves GetSupportedResponseCurves(string fittingSessionId, StrictSide side, ProgramSlot program)
        {
            this.Log().Debug("GetSupportedResponseCurves side '{0}', program '{1}'", side, program);

            SupportedResponseCurves ret = new SupportedResponseCurves() { Responses = Array.Empty<ResponseTypeNode>() };
            try
            {
                SessionData session = sessionStorage.Value.GetSessionForRead(fittingSessionId);
                if (session.InstrumentSelection == null || !session.InstrumentSelection.HasSide(side))
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "No instrument selection or invalid side {0}", side));
                }

                ret = configurationFactory.Configuration.GetSupportedResponseCurves(
                            session.InstrumentSelection.Value(side).InstrumentKey,
                            program == ProgramSlot.Undefined ? null : GetProgramTemplate(session.InstrumentSelection.Value(side).Programs, ProgramSlotToProgramId(program, session.FittingControlState)));
            }
            catch (Exception ex)
            {
                this.Log().Error("Error in GetSupportedResponseCurves", ex);
            }

            return ret;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Keeps only entries that exist and hold at least one point, preserving their relative
        /// order.
        /// </summary>
        private static ResponseCurve[] CleanResultsAfterError(ResponseCurve[] result)
        {
            return result.Where(tmpResponse => tmpResponse != null && tmpResponse.Curve != null && tmpResponse.Curve.Length > 0).ToArray();
        }

        /// <summary>
        /// Builds the stimuli for one iteration and dispatches to the engine by meta type: Gain and
        /// Output take a signal definition per response definition, InputOutput takes plain
        /// stimulus levels sharing one angle and stimuli type. Returns null when the meta type
        /// matches none of these branches.
        /// </summary>
        private AcousticalCurve[] LoadAcousticalCurves(SimulationIterationData simData, SessionData session, bool applySmoothing)
        {
            AcousticalCurve[] curvesOfLinearSystem = null;

            List<SignalDefinition> stimuli = new List<SignalDefinition>();
            // One signal definition is built per response definition, in the same order, so the
            // engine's curves can be paired back by position.
            if (simData.ResponseMetaType != ResponseMetaType.InputOutput)
            {
                foreach (var resDef in simData.ResponseDefinitions)
                {
                    var signalDef = new SignalDefinition()
                    {
                        FreeFieldAngle = resDef.StimuliIncidenceAngle,
                        StimuliType = resDef.StimuliType,
                        Stimulus = resDef.Stimuli
                    };

                    // A configured level for this curve, meta and response type overrides the
                    // caller's stimulus; for example a requested 65 is replaced by the configured
                    // value whenever one exists.
                    if (configurationFactory.Configuration.GetPredefinedLevel(simData.CurveType, simData.ResponseMetaType, signalDef.StimuliType, simData.ResponseType).HasValue)
                    {
                        var level = configurationFactory.Configuration.GetPredefinedLevel(simData.CurveType, simData.ResponseMetaType, signalDef.StimuliType, simData.ResponseType);
                        signalDef.Stimulus = level.Value;
                        this.Log().Debug("Predefined stimuli value found, overwriting stimuli with: " + level.Value.ToString(CultureInfo.InvariantCulture));
                    }

                    stimuli.Add(signalDef);
                }

                if (simData.ResponseMetaType == ResponseMetaType.Gain)
                {
                    // Only the final-output response types are computed as insertion gain; every
                    // other gain response uses isInsertionGain false.
                    if (simData.ResponseType == ResponseType.FinalOutput50dB || simData.ResponseType == ResponseType.FinalOutputISTS)
                    {
                        curvesOfLinearSystem = responseEngine.GetGainResponse(session, stimuli.ToArray(), simData.CurveType, simData.SimulationEnvironment.EnvironmentType, simData.BroadbandGrid, simData.Side, simData.Program, isInsertionGain: true, applySmoothing);
                    }
                    else
                    {
                        curvesOfLinearSystem = responseEngine.GetGainResponse(session, stimuli.ToArray(), simData.CurveType, simData.SimulationEnvironment.EnvironmentType, simData.BroadbandGrid, simData.Side, simData.Program, isInsertionGain: false, applySmoothing);
                    }
                }
                else if (simData.ResponseMetaType == ResponseMetaType.Output)
                {
                    curvesOfLinearSystem = responseEngine.GetOutputResponse(session, stimuli.ToArray(), simData.CurveType, simData.SimulationEnvironment.EnvironmentType, simData.BroadbandGrid, simData.Side, simData.Program, simData.AcousticalUnit, applySmoothing);
                }
            }
            else // stimuli of type InputOutput
            {
                // NOTE : Calculation of IO is performed for just one angle / stimuli type whereas each response curve definition contains an own free field angle and stimuli type
                // Calculation of IO for different angles / stimuli types not working properly -> exception !
                List<double> stimuliValues = new List<double>();
                // The first definition supplies the angle and stimuli type for the whole
                // iteration.
                FreeFieldAngle defaultStimuliIncidenceAngle = simData.ResponseDefinitions[0].StimuliIncidenceAngle;
                StimuliType defaultStimuliType = simData.ResponseDefinitions[0].StimuliType;

                foreach (var resDef in simData.ResponseDefinitions)
                {
                    // Any definition differing in angle or stimuli type throws, which GetResponse
                    // catches and treats as a failed iteration.
                    if (resDef.StimuliIncidenceAngle != defaultStimuliIncidenceAngle || resDef.StimuliType != defaultStimuliType)
                    {
                        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Calculation of InputOutput curves cannot be performed for different free field angles and / or stimuli types", Array.Empty<object>()));
                    }
                    stimuliValues.Add(resDef.Stimuli);
                }

                // Stimulus values are passed as given; predefined levels are applied only in the
                // non-InputOutput branch.
                curvesOfLinearSystem = responseEngine.GetInputOutputResponse(session, stimuliValues.ToArray(), defaultStimuliType, defaultStimuliIncidenceAngle, simData.CurveType, simData.SimulationEnvironment.EnvironmentType, simData.BroadbandGrid, simData.Side, simData.Program, simData.AcousticalUnit, applySmoothing);
            }

            return curvesOfLinearSystem;
        }

        /// <summary>
        /// Walks the filtered definitions in order, builds a simulation environment for each and
        /// adds the definition to the first existing iteration that reports itself compatible,
        /// together with its index in the filtered list. Throws ArgumentException for a side
        /// without instruments or an unknown program.
        /// </summary>
        private List<SimulationIterationData> CreateSimulationIterationData(SessionData session, List<ResponseDefinition> responseDefinition)
        {
            List<SimulationIterationData> simDataCol = new List<SimulationIterationData>();
            for (int index = 0; index < responseDefinition.Count; index++)
            {
                // Each definition is checked for its own side, so a request mixing sides needs
                // instruments on both.
                if (session.InstrumentSelection == null || !session.InstrumentSelection.HasSide(responseDefinition[index].Side))
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "No instrument selection for side {0}", responseDefinition[index].Side));
                }

                InstrumentSelectionData instSelection = session.InstrumentSelection.Value(responseDefinition[index].Side);

                string rationale = null;
                // The rationale name comes from the program setup; it stays null for an Undefined
                // program and is later used to pick the frequency range.
                if (responseDefinition[index].Program != ProgramSlot.Undefined)
                {
                    var programId = ProgramSlotToProgramId(responseDefinition[index].Program, session.FittingControlState);
                    // A program missing from the instrument's configuration raises
                    // ArgumentException here, which aborts GetResponse.
                    if (instSelection.Programs == null || instSelection.Programs[programId] == null)
                    {
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Invalid program {0}", responseDefinition[index].Program));
                    }

                    rationale = instSelection.Programs[programId].RationaleName;
                }

                ResponseMetaType responseMetaType = GetResponseMetaType(responseDefinition[index].ResponseType);
                AcousticalUnit acousticalUnit = GetAcousticalUnit(responseDefinition[index].ResponseType);

                // TemporaryClosedVent is always false for these simulations.
                SimulationEnvironment simEnv = new SimulationEnvironment()
                {
                    EnvironmentType = GetSimulationEnvironmentType(responseDefinition[index].ResponseType),
                    TemporaryClosedVent = false,
                    InstrumentKey = instSelection.InstrumentKey,
                    FittingRationaleName = rationale,
                    Side = responseDefinition[index].Side,
                    AcousticsVerified = instSelection.AcousticsVerified
                };

                // it is predicted that that one fitting can be described by many different simulations of same type -> each resulting curve requires separate simulation
                SimulationIterationData simData = simDataCol.Find(sid => sid.IsCompatibleWith(simEnv, acousticalUnit, responseDefinition[index]));
                // A new iteration is created and appended when no compatible one is found.
                if (simData == null || simData.ResponseDefinitionIndex == null)
                {
                    if (simData == null)
                    {
                        simData = new SimulationIterationData();
                    }

                    simDataCol.Add(simData);
                }

                // Definitions are appended in input order, which is the order used later to build
                // stimuli and pair curves.
                simData.AddResponseDefinition(simEnv, responseDefinition[index], index, acousticalUnit, responseMetaType);
            }

            return simDataCol;
        }

        /// <summary>
        /// This and the next two methods forward the response type to the current configuration.
        /// </summary>
        internal AcousticalUnit GetAcousticalUnit(ResponseType resType)
        {
            return configurationFactory.Configuration.GetAcousticalUnit(resType);
        }

        internal ResponseMetaType GetResponseMetaType(ResponseType resType)
        {
            return configurationFactory.Configuration.GetResponseMetaType(resType);
        }

        internal SimulationEnvironmentType GetSimulationEnvironmentType(ResponseType resType)
        {
            return configurationFactory.Configuration.GetSimulationEnvironmentType(resType);
        }

        /// <summary>
        /// Active is resolved through the fitting control state and needs it to be non-null; every
        /// other listed slot maps to a fixed id. Undefined and any unlisted value fall to the
        /// default and throw, so callers test for Undefined first.
        /// </summary>
        private static ProgramId ProgramSlotToProgramId(ProgramSlot program, FittingControlState fitCtrlState)
        {
            switch (program)
            {
                case ProgramSlot.Active:
                    {
                        if (fitCtrlState == null)
                        {
                            throw new ArgumentException("Invalid fitting control state");
                        }

                        return fitCtrlState.ActiveProgram;
                    }
                // Each program slot maps to the program id of the same name.
                case ProgramSlot.P1: return ProgramId.P1;
                case ProgramSlot.P2: return ProgramId.P2;
                case ProgramSlot.P3: return ProgramId.P3;
                case ProgramSlot.P4: return ProgramId.P4;
                case ProgramSlot.TV: return ProgramId.TV;
                // This slot maps to RemoteMic1.
                case ProgramSlot.RemoteMic: return ProgramId.RemoteMic1;
                case ProgramSlot.DAIAndMic: return ProgramId.DAIAndMic;
                case ProgramSlot.DAI: return ProgramId.DAI;
                default:
                    {
                        throw new System.ComponentModel.InvalidEnumArgumentException("program", (int)program, typeof(ProgramSlot));
                    }
            }
        }

        /// <summary>
        /// Returns the template of the given program, or logs and throws ArgumentException when the
        /// configuration has no setup for that id.
        /// </summary>
        private string GetProgramTemplate(ProgramConfiguration programConfiguration, ProgramId programId)
        {
            ProgramSetup ps = programConfiguration[programId];
            if (ps != null)
            {
                return ps.ProgramTemplate;
            }

            this.Log().Error("GetProgramTemplate: wrong programId {0}", programId);
            throw new ArgumentException("ToProgramTemplate: wrong programId");
        }

        /// <summary>
        /// Pairs frequencies and values by index; for frequencies [250, 500] and values [10, 12]
        /// the points are (250, 10) and (500, 12). Arrays of different length throw instead of
        /// being truncated.
        /// </summary>
        private static Point[] SpectrumToArrayOfPoints(Spectrum spectrum)
        {
            if (spectrum.Frequencies.Length != spectrum.Values.Length)
            {
                throw new ArgumentException("Frequencies and Values lengths do not match");
            }

            int len = spectrum.Frequencies.Length;
            Point[] points = new Point[len];
            for (int i = 0; i < len; ++i)
            {
                points[i].X = spectrum.Frequencies[i];
                points[i].Y = spectrum.Values[i];
            }

            return points;
        }

        /// <summary>
        /// A definition is valid only if exactly one response node matches its response type, curve
        /// type and stimuli type, and that node offers a stimulus range containing the requested
        /// stimulus. Zero or several matching nodes both reject it.
        /// </summary>
        private bool IsValidResponseDefinition(ResponseDefinition responseDefinition, SupportedResponseCurves supportedCurves)
        {
            // Only the first curve type node and the first stimulus type node of each response
            // node are checked here.
            var validStimulusTypeNodes = supportedCurves.Responses.Where(
                                        rtn => rtn.Values.Contains(responseDefinition.ResponseType) &&            // contains requested response type
                                        rtn.CurveTypes[0].Values.Contains(responseDefinition.CurveType) &&        // contains requested curve type
                                        rtn.StimulusTypes[0].Values.Contains(responseDefinition.StimuliType)).    // contains requested stimulus type
                                        Select(rtn => rtn.StimulusTypes);                                         // select stimulus type

            // invalid result size indicated invalid odf or multiple definitions
            if (validStimulusTypeNodes.Count() != 1)
            {
                this.Log().Warn("[{0}] Invalid response definition: {1}/{2} not supported -> ignore it", responseDefinition.Side, responseDefinition.ResponseType, responseDefinition.CurveType);
                return false;
            }

            // check correct stimulus value
            var validStimuli = validStimulusTypeNodes.First().Where(sn =>
                                                sn.Values.Contains(responseDefinition.StimuliType) && // contains requested stimulus type
                                                sn.MinStimulus <= responseDefinition.Stimuli &&       // in allowed range
                                                sn.MaxStimulus >= responseDefinition.Stimuli);        // in allowed range

            if (!validStimuli.Any())
            {
                this.Log().Warn("[{0}] Invalid response definition: {1}/{2} stimuli {3} {4} not valid stimuli -> ignore it", responseDefinition.Side, responseDefinition.ResponseType, responseDefinition.CurveType, responseDefinition.Stimuli, responseDefinition.StimuliType);
            }
            else
            {
                this.Log().Debug("[{0}] Valid response definition: {1}/{2} stimuli {3} {4}", responseDefinition.Side, responseDefinition.ResponseType, responseDefinition.CurveType, responseDefinition.Stimuli, responseDefinition.StimuliType);
            }

            // The result drives GetResponse's filtering; the two log calls above only report it.
            return validStimuli.Any();
        }

        /// <summary>
        /// Builds a prefix from the last six characters of the session id, the side and the
        /// program, then formats the message with the evaluated argument lambdas. The enabled check
        /// runs first, so arguments cost nothing when logging is off, and every exception is
        /// swallowed so logging never breaks the caller.
        /// </summary>
        private static void GenerateLogWithContext(Func<bool> fctIsEnabled, Action<string> fctLog, string sessionId, StrictSide? side, ProgramSlot? program, string logMessage, params Func<object>[] args)
        {
            try
            {
                if (!fctIsEnabled())
                {
                    return;
                }

                // A session id shorter than six characters makes Substring throw, so the message
                // is silently dropped by the catch.
                var sessionIdLog = sessionId?.Substring(sessionId.Length - 6) ?? "-";
                // For session id "abc123456789", side Left and program P1 the prefix is
                // "['456789',Left,P1] "; without side or program those parts are omitted.
                var logContext = string.Format(CultureInfo.InvariantCulture, "['{0}'{1}{2}] ", sessionIdLog, side.HasValue ? "," + side.Value : "", program.HasValue ? "," + program.Value : "");

                // Callers that pass a literal null for the arguments reach the else branch, which
                // formats with no arguments.
                if (args != null)
                {
                    var argResults = args.Select(f => f()).ToArray();
                    fctLog(string.Format(CultureInfo.InvariantCulture, logContext + logMessage, argResults));
                }
                else
                {
                    fctLog(string.Format(CultureInfo.InvariantCulture, logContext + logMessage, Array.Empty<object>()));
                }
            }
            catch (Exception) { }
        }
        #endregion
    }
}
