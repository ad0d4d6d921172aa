/*
 * Turns trimmer descriptions coming from the real-ear measurement side into query paths for the
 * trimmer engine, and uses the engine to read trimmers, build actions and run them. Each public
 * method takes the session explicitly and wraps it in a TrimmerParameter, so the helper keeps no
 * per-session state between calls. After an execute call, ApplyTrimmerActionResult writes the
 * returned configuration into the session and reports changed trimmers and response curves to the
 * event broker. A second small class checks the selected instruments for a dual microphone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.RealEarMeasurement
{
    #region Forwards for tmp compability

    /// <summary>
    /// The instance holds only the engine, the broker and the logger, all set once in the
    /// constructor, so one shared instance can serve several sessions.
    /// </summary>
    [Export(typeof(ITrimmerHelper), IsSingleton = true)]
    internal class TrimmerHelper : ITrimmerHelper, ILoggable
    { 
        #region ILoggable implementation

        /// <summary>
        /// The logger is an optional import and may stay null; nothing in this class reads it.
        /// </summary>
        public ILogging Logging { get; private set; }

        #endregion

        #region Private fields

        private readonly ITrimmerEngine trimmerEngine;
        /// <summary>
        /// The constructor does not check this for null; both notification methods return early
        /// when it is missing.
        /// </summary>
        private readonly IFittingEngineEventBroker callback;

        #endregion

        #region Construction

        [ImportingConstructor]
        public TrimmerHelper( ITrimmerEngine trimmerEngine, IFittingEngineEventBroker callback, [Instance(IsOptional = true)]ILogging<TrimmerHelper> logging = null)
        {
            this.trimmerEngine = trimmerEngine;
            this.callback = callback;
            this.Logging = logging;
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// The side segment comes before the program segment. Example: scope "HearingInstrument", a
        /// "Program"-scoped trimmer, slot HI, unit U and name N give
        /// SystemPart=HearingInstrument\Side=*\ProgramSlot=*\Unit=U\Name=N, while another system
        /// part with a non-program trimmer gives SystemPart=S\Unit=U\Name=N.
        /// </summary>
        private static string GetTrimmerQuery(RemTrimmer remTrimmer, ProgramSlot programSlot)
        {
            string programSlotString = AddProgramSlotInfoToQuery(remTrimmer, programSlot);

            string sideString = AddSideInfoToQuery(remTrimmer);

            return string.Format(CultureInfo.InvariantCulture, "SystemPart={0}{1}{2}\\Unit={3}\\Name={4}",
                remTrimmer.SystemPartScope, sideString, programSlotString, remTrimmer.TrimmerUnit, remTrimmer.TrimmerName);
        }

        private static string AddSideInfoToQuery(RemTrimmer remTrimmer)
        {
            // Only the exact, case-sensitive scope "HearingInstrument" gets a side segment, and it
            // always asks for every side through the wildcard.
            return (remTrimmer.SystemPartScope == "HearingInstrument") ? @"\Side=*" : "";// Must be "left" or "right" or "*"
        }

        private static string AddProgramSlotInfoToQuery(RemTrimmer remTrimmer, ProgramSlot programSlot)
        {
            const string prefix = @"\ProgramSlot=";
            
            string programSlotString = string.Empty;
            // Only program-scoped trimmers get a program segment. ProgramSlot.HI stands for all
            // programs and becomes the wildcard; any other slot uses the name the locators read.
            if (remTrimmer.TrimmerScope == "Program")
            {
                programSlotString = prefix;
                programSlotString += programSlot == ProgramSlot.HI ? "*" : programSlot.ToLocatorName(); //All programs
            }
            return programSlotString;
        }

        /// <summary>
        /// One query string goes to the engine, which may return several locators when the side or
        /// program segment is a wildcard, or none when nothing matches.
        /// </summary>
        private TrimmerLocator[] GetTrimmerLocators(SessionData sessionData, RemTrimmer remTrimmer, ProgramSlot programSlot)
        {
            string trimmerPath = GetTrimmerQuery(remTrimmer, programSlot);          

            TrimmerParameter trimmerParameter = new TrimmerParameter(sessionData);
            TrimmerLocator[] locators = trimmerEngine.QueryTrimmerLocator(trimmerParameter, new[] { trimmerPath });
            
            return locators;
        }

        private IEnumerable<Trimmer> QueryTrimmers(SessionData sessionData, RemTrimmer remTrimmer, ProgramSlot programSlot)
        {
            TrimmerParameter trimmerParameter = new TrimmerParameter(sessionData);
            TrimmerLocator[] locators = GetTrimmerLocators(sessionData, remTrimmer, programSlot);
            // GetTrimmerLocators builds its own TrimmerParameter from the same session, so the
            // lookup and the read use two separate parameter objects.
            return trimmerEngine.GetTrimmers(trimmerParameter, locators);                   
        }

        private IEnumerable<MatrixTrimmer> QueryMatrixTrimmers(SessionData sessionData, RemTrimmer remTrimmer, ProgramSlot programSlot)
        {
            TrimmerParameter trimmerParameter = new TrimmerParameter(sessionData);
            TrimmerLocator[] locators = GetTrimmerLocators(sessionData, remTrimmer, programSlot);
            return trimmerEngine.GetMatrixTrimmers(trimmerParameter, locators);
        }

        /// <summary>
        /// The session is updated and marked unsaved only when the engine returns a configuration
        /// and at least one modified trimmer. Curve notification is checked on its own, so changed
        /// curves are reported even when no trimmer change was recorded.
        /// </summary>
        private void ApplyTrimmerActionResult(SessionData sessionData, TrimmerActionResult actionResult)
        {
            if (actionResult.HISystemConfiguration != null && actionResult.ModifiedTrimmers != null && actionResult.ModifiedTrimmers.Any())
            {
                // The configuration is stored before the broker is told, so the session already
                // holds it when TrimmerChanged is raised.
                sessionData.HISystemConfiguration = actionResult.HISystemConfiguration;
                sessionData.IsSaved = false;
                
                OnTrimmerChanged(sessionData.SessionId, actionResult.ModifiedTrimmers);
            }

            if (actionResult.ModifiedCurves != null && actionResult.ModifiedCurves.AsEnumerable().Any())
            {
                OnResponseChanged(sessionData.SessionId, actionResult.ModifiedCurves);
            }
        }

        /// <summary>
        /// Notify the E&amp;V application about the trimmers changed
        /// </summary>
        /// <param name="trimmerLocators">The trimmer locators.</param>
        private void OnTrimmerChanged(string sessionId, IEnumerable<TrimmerLocator> trimmerLocators)
        {
            if ((trimmerLocators == null) ||
                (callback == null))
            {
                return;
            }

            // Listeners receive each locator's string form, not the locator objects.
            string[] paths = trimmerLocators.Select(locator => locator.ToString()).ToArray();
            callback?.TrimmerChanged(sessionId, paths);
        }

        /// <summary>
        /// Notify the E&amp;V application about the response that changed
        /// </summary>
        /// <param name="rawModifiedCurves">The raw modified curves.</param>
        private void OnResponseChanged(string sessionId, Sideable<ResponseCurveScope[]> rawModifiedCurves)
        {
            if ((rawModifiedCurves == null) || 
                (callback == null))
            {
                return;
            }

            // First pass: per side, group the changed curves by curve type and collect each
            // program once. Example: left curves (A, P1), (A, P1), (A, P2), (B, P1) become left
            // {A: [P1, P2], B: [P1]}.
            Sideable<Dictionary<CurveType, List<ProgramSlot>>> intermediateResult = new Sideable<Dictionary<CurveType, List<ProgramSlot>>>();
            foreach (StrictSide strictSide in rawModifiedCurves.StrictSides())
            {
                ResponseCurveScope[] changedCurves = rawModifiedCurves.Value(strictSide);

                // A side whose curve array is empty gets no entry, so it does not reach the
                // broker.
                if (!changedCurves.Any())
                {
                    continue;
                }

                if (!intermediateResult.HasSide(strictSide))
                {
                    intermediateResult.Assign(strictSide, new Dictionary<CurveType, List<ProgramSlot>>());
                }

                Dictionary<CurveType, List<ProgramSlot>> intermediateCurves = intermediateResult.Value(strictSide);
                foreach (ResponseCurveScope changedCurve in changedCurves)
                {
                    if (!intermediateCurves.ContainsKey(changedCurve.CurveType))
                    {
                        intermediateCurves[changedCurve.CurveType] = new List<ProgramSlot>();
                    }

                    if (!intermediateCurves[changedCurve.CurveType].Contains(changedCurve.Program))
                    {
                        intermediateCurves[changedCurve.CurveType].Add(changedCurve.Program);
                    }
                }
            }

            Sideable<ChangedResponseCurve[]> result = new Sideable<ChangedResponseCurve[]>();

            foreach (StrictSide strictSide in intermediateResult.StrictSides())
            {
                Dictionary<CurveType, List<ProgramSlot>> curvesForSide = intermediateResult.Value(strictSide);

                // Second pass: each curve type becomes one ChangedResponseCurve, and the array is
                // filled in the dictionary's enumeration order with a hand-kept index.
                ChangedResponseCurve[] curvesArray = new ChangedResponseCurve[curvesForSide.Count];
                int curveCounter = 0;
                foreach (KeyValuePair<CurveType, List<ProgramSlot>> curve in curvesForSide)
                {
                    curvesArray[curveCounter] = new ChangedResponseCurve {CurveType = curve.Key, Programs = curve.Value.ToArray()};
                    curveCounter += 1;
                }

                result.Assign(strictSide, curvesArray);
            }

            // The broker is called only when the grouped result is not empty.
            if (result.AsEnumerable().Any())
            {
                callback?.ResponseChanged(sessionId, result);
            }
        }

        #endregion

        #region ITrimmerHelper Members

        /// <summary>
        /// Gets the matrix trimmers.
        /// </summary>
        /// <param name="sessionData">The session data.</param>
        /// <param name="remTrimmers">The REM trimmers.</param>
        /// <param name="programSlot">The program slot.</param>
        public MatrixTrimmer[] GetMatrixTrimmers(SessionData sessionData, RemTrimmer[] remTrimmers, ProgramSlot programSlot)
        {
            // Results for each description are appended in input order; duplicates from
            // overlapping queries are kept, and an empty input gives an empty array.
            List<MatrixTrimmer> matrixTrimmers = new List<MatrixTrimmer>();
            foreach (RemTrimmer remTrimmer in remTrimmers)
            {
                IEnumerable<MatrixTrimmer> matrixTrimmersForRemTrimmer = QueryMatrixTrimmers(sessionData, remTrimmer, programSlot);
                matrixTrimmers.AddRange(matrixTrimmersForRemTrimmer);
            }

            return matrixTrimmers.ToArray();
        }

        /// <summary>
        /// Gets the trimmers.
        /// </summary>
        /// <param name="sessionData">The session data.</param>
        /// <param name="remTrimmers">The REM trimmers.</param>
        /// <param name="programSlot">The program slot.</param>
        /// <returns></returns>
        public Trimmer[] GetTrimmers(SessionData sessionData, RemTrimmer[] remTrimmers, ProgramSlot programSlot)
        {
            List<Trimmer> trimmerList = new List<Trimmer>();
            foreach (RemTrimmer remTrimmer in remTrimmers)
            {
                IEnumerable<Trimmer> trimmersForRemTrimmer = QueryTrimmers(sessionData, remTrimmer, programSlot);
                trimmerList.AddRange(trimmersForRemTrimmer);
            }

            return trimmerList.ToArray();
        }

        /// <summary>
        /// Generates trimmer actions for the specified trimmer path and new value.
        /// </summary>
        /// <param name="sessionData">The session data.</param>
        /// <param name="trimmerPath">The trimmer path.</param>
        /// <param name="newValue">The new value.</param>
        public TrimmerAction[] GetTrimmerActions(SessionData sessionData, string trimmerPath, string newValue)
        {
            TrimmerParameter trimmerParameter = new TrimmerParameter(sessionData);
            // The path is passed to the engine as given, not built from a description. Each
            // matching locator gets one action with the same value; no match gives an empty array.
            return trimmerEngine.QueryTrimmerLocator(trimmerParameter, [trimmerPath]).Select(locator => new TrimmerAction { Locator = locator, Value = newValue }).ToArray();
        }

        public MatrixTrimmerAction[] GetMatrixTrimmerActions(SessionData sessionData, string trimmerPath, double[][] newValue)
        {
            TrimmerParameter trimmerParameter = new TrimmerParameter(sessionData);
            // Every action receives the same array reference as its Delta, so changing the array
            // later changes all of them.
            return trimmerEngine.QueryTrimmerLocator(trimmerParameter, [trimmerPath]).Select(locator => new MatrixTrimmerAction { Locator = locator, Delta = newValue }).ToArray();
        }

        /// <summary>
        /// Generates trimmer actions for the specified rem trimmer and new value.
        /// </summary>
        /// <param name="sessionData">The session data.</param>
        /// <param name="remTrimmer">The rem trimmer.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="programSlot">The program slot.</param>
        public TrimmerAction[] GetTrimmerActions(SessionData sessionData, RemTrimmer remTrimmer, string newValue, ProgramSlot programSlot)
        {
            // Same as the path overload, but the path comes from GetTrimmerQuery, so side and
            // program wildcards can expand to several actions.
            return GetTrimmerLocators(sessionData, remTrimmer, programSlot).Select(locator => new TrimmerAction {Locator = locator, Value = newValue}).ToArray();
        }

        /// <summary>
        /// Set the values of multiple trimmer.
        /// </summary>
        /// <param name="valuesToSet">Dictionary of the trimmer locator and value string that will be set to them.</param>
        public TrimmerAction[] SetStringTrimmerValues(Dictionary<TrimmerLocator, string> valuesToSet)
        {
            // Only builds actions, without querying or running anything; the caller passes them on
            // to ExecuteActions. Output order follows the dictionary's enumeration order.
            return valuesToSet.Select(keyValuePair => new TrimmerAction { Locator = keyValuePair.Key, Value = keyValuePair.Value }).ToArray();
        }

        /// <summary>
        /// Executes the actions.
        /// </summary>
        /// <param name="sessionData">The session data.</param>
        /// <param name="trimmerActions">The trimmer actions.</param>
        public void ExecuteActions(SessionData sessionData, TrimmerAction[] trimmerActions)
        {
            // All actions go to the engine unfiltered, unlike ExecuteMatrixActions, which drops
            // read-only and unknown targets first.
            TrimmerParameter trimmerParameter = new TrimmerParameter(sessionData);
            TrimmerActionResult result = trimmerEngine.Execute(trimmerParameter, trimmerActions);
            ApplyTrimmerActionResult(sessionData, result);
        }

        /// <summary>
        /// Executes the matrix actions.
        /// </summary>
        /// <param name="sessionData">The session data.</param>
        /// <param name="trimmerActions">The trimmer actions.</param>
        public void ExecuteMatrixActions(SessionData sessionData, MatrixTrimmerAction[] trimmerActions)
        {
            TrimmerParameter trimmerParameter = new TrimmerParameter(sessionData);
            // Current matrix trimmers are fetched for the actions' locators so each action can be
            // checked before it runs.
            MatrixTrimmer[] matrixTrimmers = trimmerEngine.GetMatrixTrimmers(trimmerParameter, (from action in trimmerActions select action.Locator).ToArray());
            
            MatrixTrimmerAction[] validTrimmerActions = trimmerActions.Where(action =>
                {
                    // SingleOrDefault throws if two fetched trimmers compare equal to the same
                    // locator; an action with no matching trimmer or a read-only one is dropped,
                    // and if all are dropped the engine is still called with an empty array.
                    MatrixTrimmer findMe = matrixTrimmers.SingleOrDefault(t => action.Locator == t.Locator); 
                    return findMe != null && !findMe.IsReadOnly;
                }).ToArray();
            
            TrimmerActionResult result = trimmerEngine.Execute(trimmerParameter, validTrimmerActions);
            ApplyTrimmerActionResult(sessionData, result);
        }

        /// <summary>
        /// Get trimmer paths
        /// </summary>
        /// <param name="remTrimmer">The rem trimmer.</param>
        /// <param name="programSlot">The program slot.</param>
        /// <param name="sessionData">The session data.</param>
        public string[] GetTrimmerPaths(RemTrimmer remTrimmer, ProgramSlot programSlot, SessionData sessionData)
        {
            // Unlike GetTrimmerQuery, this builds concrete paths without wildcards: sides come
            // from the session's instrument selection and slot HI expands to every user program. A
            // program segment is added whatever the trimmer scope is.
            StrictSide[] strictSides = sessionData.InstrumentSelection.StrictSides().ToArray();
            List<string> paths = new List<string>();
            // Example: slot HI, two user programs, both sides selected and a "HearingInstrument"
            // trimmer give four paths, ordered by program first and then by side.
            if (programSlot == ProgramSlot.HI)
            {
                foreach (ProgramSlot program in ProgramHelper.GetAllUserPrograms(sessionData))
                {
                    CreateTrimmerPath(remTrimmer, paths, program, strictSides);                   
                }
            }
            else
            {
                CreateTrimmerPath(remTrimmer, paths, programSlot, strictSides);
            }
            return paths.ToArray();
        }


        private static void CreateTrimmerPath(RemTrimmer remTrimmer, List<string> paths, ProgramSlot program, StrictSide[] strictSides)
        {
            // Only the hearing-instrument scope gets one path per selected side; with no sides
            // selected it adds no paths. Every other scope gets a single path for the program
            // without a side segment.
            if (remTrimmer.SystemPartScope == "HearingInstrument")
            {
                foreach (StrictSide strictSide in strictSides)
                {
                    // The side is written in its string form and the program by its locator name,
                    // under the invariant culture.
                    paths.Add(string.Format(CultureInfo.InvariantCulture, @"SystemPart={0}\Side={1}\ProgramSlot={2}\Unit={3}\Name={4}",
                        remTrimmer.SystemPartScope, strictSide, program.ToLocatorName(), remTrimmer.TrimmerUnit, remTrimmer.TrimmerName));
                }
            }
            else
            {
                paths.Add( string.Format(CultureInfo.InvariantCulture, @"SystemPart={0}\ProgramSlot={1}\Unit={2}\Name={3}",
                    remTrimmer.SystemPartScope, program.ToLocatorName(), remTrimmer.TrimmerUnit, remTrimmer.TrimmerName));
            }
        }
        #endregion
    }

    /// <summary>
    /// Reports whether at least one selected instrument has a dual-microphone configuration.
    /// </summary>
    [Export(typeof(IVariabilityHelper), IsSingleton = true)]
    internal class VariabilityHelper : IVariabilityHelper
    {
        public bool IsDualMicrophoneSupported(Sideable<InstrumentSelectionData> instruments)
        {
            // A missing side counts as not dual, so two missing sides give false; one dual side is
            // enough for true.
            bool rightDualMic = instruments.Right != null && HipcConfigurationExtensions.Microphone(instruments.Right.InstrumentKey) == "HIPC.Microphone.Dual";
            bool leftDualMic = instruments.Left != null && HipcConfigurationExtensions.Microphone(instruments.Left.InstrumentKey) == "HIPC.Microphone.Dual";
            return rightDualMic || leftDualMic;
        }
    }
    #endregion
}
