/*
 * Connects a module to the Noah 4 module API and maps the current patient's stored actions into
 * office data: fitting sessions, data provider items, audiograms, REM data and FastView images. It
 * also saves new actions back. InitModule must run first: it connects, sets the manufacturer id
 * that every module-id filter uses, and fills the AllActions cache. BuildFittingSessions must
 * follow before any per-session lookup, since those lookups read the fittingSessions list. Module
 * API notifications go through ModuleAPIOnEventReceived, which updates the patient, caches and
 * session list and raises this class's own events. Module API tasks are awaited synchronously with
 * Wait or Result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Galmeria.Office.DataProvider;
using Galmeria.Phoenix;
using Galmeria.Phoenix.ApplicationService.LoggingService;
// using Galmeria.Phoenix.BusinessLogic.Office.DataAccessor.Noah4DataAccessor;

using Galmeria.Phoenix.ModuleApi;
using Galmeria.Phoenix.BusinessLogic.OasDataProvider;
using RealEarMeasurement = Galmeria.Office.DataProvider.RealEarMeasurement;
using StrictSide = Galmeria.Office.DataProvider.StrictSide;

namespace Galmeria.Office.Noah4
{
    /// <summary>
    ///     Noah4DAO converts Noah 4 data into .
    /// </summary>
    public sealed class Noah4DAO : INoah4DAO, IDisposable
    {
        /// <summary>
        /// Format used when logging exceptions caught from module API calls; the exception's
        /// ToString output fills the placeholder.
        /// </summary>
        private const string EXCEPTION_FORMAT_STRING = "Exception from ModuleAPI {0}";
        /// <summary>
        /// Injected logger; most call sites guard it with a null check or the ?. operator before
        /// use.
        /// </summary>
        private readonly ILogging LoggingService;

        /// <summary>
        /// Full 32-bit module id passed to InitModule. SetActiveSession and
        /// IsLastSelectionFromDifferentModule compare action module ids against it exactly, while
        /// the module-id filters only look at its upper 16 bits through manufacturerId.
        /// </summary>
        private int ModuleId;
        /// <summary>
        /// Upper 16 bits of ModuleId, set in InitModule. IsValidModuleId accepts only actions whose
        /// module id carries the same upper 16 bits, so this must be set before any filtering runs.
        /// </summary>
        private int manufacturerId;

        /// <summary>
        /// Session list built by BuildFittingSessions and edited by AddSession and the removal
        /// handlers. It stays null until BuildFittingSessions runs, so members that use it without
        /// a null check fail before then.
        /// </summary>
        private List<SessionMapper> fittingSessions;
        /// <summary>
        /// Handle stored by BuildFittingSessions and reused by AddSession and by the rebuild in
        /// ActionRemovedEventHandler when they create SessionId values.
        /// </summary>
        private ConnectionHandle ConnectionHandle;
        /// <summary>
        /// Set only by SetActiveSession; GetActionInSessions falls back to this session's
        /// referenced actions when the current session has no matching action.
        /// </summary>
        private SessionId activeSessionId;

        /// <summary>
        /// Cache of the patient's actions keyed by action id. BuildAllActionsList fills it, each
        /// save extends it, and the audiogram notification handler adds to it. GetActionsList
        /// resolves referenced-action ids through it, so an id missing here is skipped.
        /// </summary>
        private Dictionary<int, IAction> AllActions;
        /// <summary>
        /// Static, so one lock object is shared by every instance; it guards the read of
        /// dateTimeMark in IsLastTimeMarkOlderThan.
        /// </summary>
        private static object lockObject = new object();
        /// <summary>
        /// Time of construction and of the last forwarded audiogram notification; notifications
        /// arriving within three seconds of it are dropped.
        /// </summary>
        private DateTime dateTimeMark;

        /// <summary>
        /// Maps a data string to a small integer id so identical content always gets the same id;
        /// see GetDataItemId.
        /// </summary>
        private readonly Dictionary<string, int> dataIds = new Dictionary<string, int>();
        /// <summary>
        /// Action the module was launched with, or the latest fitting action when the launch info
        /// carries none; InitialSessionId matches fitting sessions against its action group.
        /// </summary>
        private IAction initialAction;
        private IModuleApi moduleAPI;
        private IPatient currentPatient;
        private string username;
        /// <summary>
        /// Cached user setup data; an empty string counts as not cached, so UserData asks the
        /// server again in that case.
        /// </summary>
        private string userData;
        /// <summary>
        /// Loaded lazily by the NoahProperties getter and then kept for the lifetime of the
        /// instance.
        /// </summary>
        private INoahProperties noahProperties;
        /// <summary>
        /// Data item type derived from the launch action's data type code; null when the module was
        /// started without a launch action.
        /// </summary>
        private DataItemId? InitialDataItemType;
        /// <summary>
        /// True between accepting a patient-switch request and the following ClientSwitched or
        /// ConnectionLost notification. DisconnectFromNoah reads it to tell a switch from a real
        /// disconnect.
        /// </summary>
        private bool pendingNoahClientSwitch;

        public IModuleApi ModuleAPIInstance { get { return this.moduleAPI; } }
        public string UserName { get { return username; } }
        /// <summary>
        /// Throws OasDataProviderException while no patient is set, through GetPatientId.
        /// </summary>
        public int PatientId { get { return this.GetPatientId(); } }

        public INoahProperties NoahProperties
        {
            get
            {
                // Expensive thing to get, so only retrieve it if needed and then only once
                if (this.noahProperties == null)
                {
                    // Blocks on the task; later reads return the cached object, so changes on the
                    // server are not seen again.
                    this.noahProperties = this.moduleAPI.GetNoahProperties().Result;
                }

                return this.noahProperties;
            }
        }

        /// <summary>
        ///     Returns all the ModuleApi session for this object's patient.
        /// </summary>
        /// <returns>
        ///     A List containing all the ModuleApi session for this object's patient. An empty list will be returned if are no
        ///     sessions for this patient or the patient has not been set.
        /// </returns>
        private IReadOnlyList<ISession> GetSessions()
        {
            // Returns null when no patient is set; otherwise each call asks the module API afresh,
            // so callers that need the list several times hold it in a local.
            return this.currentPatient == null
                ? null
                // Avoid multiple GetSessions() calls: expensive operation
                : this.moduleAPI.GetSessions().Result;
        } 

        /// <summary>
        /// Each event starts with an empty handler, so it can be invoked without a null check.
        /// </summary>
        public event EventHandler AudiogramAdded = (s, a) => { };

        public event EventHandler AudiogramRemoved = (s, a) => { };

        public event EventHandler ClientUpdated = (s, a) => { };

        /// <summary>
        /// Carries the SessionId of a fitting session that was dropped from the list or lost its
        /// last side.
        /// </summary>
        public event EventHandler<SessionEventArgs> SessionRemoved = (s, a) => { };

        public event EventHandler DisconnectRequest = (s, a) => { };

        public event EventHandler SwitchPatientRequest = (s, a) => { };

        /// <summary>
        /// The bool is true when the switch finished through a ConnectionLost after an accepted
        /// request, and false when a ClientSwitched notification arrived.
        /// </summary>
        public event EventHandler<bool> SwitchPatientComplete = (s, a) => { };

        public Noah4DAO(IModuleApiFactory moduleApiFactory, ILogging logging)
        {
            // The notification handler is attached here and detached only in Close or
            // DisconnectFromNoah.
            this.moduleAPI = moduleApiFactory.Create();
            this.moduleAPI.EventReceived += this.ModuleAPIOnEventReceived;
            this.LoggingService = logging;
            // Starting the time mark at construction means an audiogram notification within three
            // seconds of construction is not forwarded.
            this.SetTimeMark();
        }

        #region Connection, Logging

        /// <summary>
        ///     Initializes the Module.
        /// </summary>
        /// <param name="moduleId">
        ///     The identifier that uniquely identifies the module
        /// </param>
        /// <returns>
        ///     The .
        /// </returns>
        public OasConnectionStatus InitModule(int moduleId)
        {
            // Connects, resolves the patient, user and launch action, and fills the action cache.
            // Every failure lands in the catch below, which maps known Noah error tokens found in
            // the message to a connection status.
            try
            {
                ModuleId = moduleId;
                // Connect must finish before any other call. Wait rethrows failures as
                // AggregateException, which is why the catch below reads InnerException first.
                this.moduleAPI.Connect(ModuleId).Wait();
                this.currentPatient = this.moduleAPI.GetCurrentPatient().Result;
                if (this.currentPatient == null)
                {
                    // We can connect to Noah without a client being selected, but we cannot do anything with it
                    // Therefore tell the user that they need to select a client and attempt to connect again
                    // SelectedPatientInformation will give us a patient object if correct data is given. We can use this
                    // as confirmation that a new patiend ID has been properly selected
                    this.moduleAPI.SetPatientByInfo(null).Wait();
                    // This is the second read, after SetPatientByInfo. If it is still null,
                    // nothing can be done: the connection stays open but the caller is told to
                    // select a client.
                    this.currentPatient = this.moduleAPI.GetCurrentPatient().Result;
                    if (this.currentPatient == null)
                    {
                        LoggingService?.Error(
                            string.Format(
                                CultureInfo.InvariantCulture,
                                "Error: No client selected"));

                        return OasConnectionStatus.NoNoahClientSelected;
                    }
                }

                this.username = this.moduleAPI.GetCurrentUser().Result.Name;
                ILaunchInfo info = this.moduleAPI.GetLaunchInfo().Result;
                // For example, module id 0x00120007 gives manufacturer 0x0012. This must be set
                // before LatestFittingAction below, which filters through IsValidModuleId.
                manufacturerId = ModuleId >> 16;

                // The launch info's action decides the initial session and the initial data item
                // type.
                this.initialAction = info.GetAction().Result;
                if (initialAction == null)
                {
                    // Without a launch action there is no initial data type; the newest fitting
                    // action of a valid module stands in as the initial action.
                    InitialDataItemType = null;

                    //
                    // 2018-02-21: Defect 28859 - Gestaltsimulationswerte werden beim Import in den FBox falsch...
                    //
                    this.initialAction = this.LatestFittingAction();
                }
                else
                {
                    // Data type code of the launch action converted to the office data item id.
                    InitialDataItemType = Noah4DAOHelper.ConvertToDataItemId(this.initialAction.DataType.Code);
                }

                // Fills AllActions before NoahLog and the later BuildFittingSessions read it;
                // SessionMapper instances receive this same dictionary.
                this.BuildAllActionsList();

                // Debug dump runs on the thread pool and is not awaited; its exceptions are caught
                // inside NoahLog.
                Task.Run(() => this.NoahLog());

                return OasConnectionStatus.ModuleConnected;
            }
            catch (Exception e)
            {
                // Error tokens searched for in the exception message; their array order decides
                // which one wins when several appear.
                string[] errors = { "ModuleNotRegistered", "TooManyRunningModulesOfSameCategory", "ModuleCategoryDoNotExist", "ModuleAlreadyRunning" };
                this.LoggingService?.Error(String.Format(CultureInfo.InvariantCulture, EXCEPTION_FORMAT_STRING, e));
                
                // Unfortunately, the ModuleApi does not provide a means by which to check specifics for error codes that were provided from Noah 4 on top of
                // a ServerOperationResultException. To check for them, we have to parse the ServerOperationResultException's inner exception message to 
                // see if it contains one of the specific error codes above.
                string innerExceptionMessage = (e.InnerException?.Message ?? e.Message);

                // Tokens are tested in array order, not switch order, so a message containing both
                // ModuleNotRegistered and ModuleAlreadyRunning yields ModuleNotRegistered. The
                // loop returns on its first match.
                foreach (string errorString in errors.Where(error => innerExceptionMessage.Contains(error)))
                {
                    switch (errorString)
                    {
                        case "ModuleAlreadyRunning":
                            return OasConnectionStatus.ModuleAlreadyRunning;

                        case "ModuleCategoryDoNotExist":
                            return OasConnectionStatus.ModuleCategoryDoesNotExist;

                        case "ModuleNotRegistered":
                            return OasConnectionStatus.ModuleNotRegistered;

                        case "TooManyRunningModulesOfSameCategory":
                            return OasConnectionStatus.OtherModulesAlreadyRunning;

                        case "Ok":
                        default:
                            return OasConnectionStatus.ConnectionFailed;
                    }
                }

                // Reached when the message contains none of the known tokens.
                return OasConnectionStatus.ConnectionFailed;
            }
        }

        private void OnDisconnectRequest(object sender, EventArgs e)
        {
            // Forwards the request with this instance as sender; the answer comes back through
            // DisconnectRequestReply.
            this.DisconnectRequest.Invoke(this, e);
        }

        private void OnSwitchPatientRequest(object sender, EventArgs e)
        {
            // Forwards the request; the answer comes back through SwitchPatientRequestReply.
            this.SwitchPatientRequest.Invoke(this, e);
        }

        /// <summary>
        ///     Gets the session ids, time ordered by date last fitted.
        /// </summary>
        /// <returns>The session ids, time ordered by date last fitted.</returns>
        public IList<SessionId> GetSessionIds()
        {
            // Order is list order, set by BuildFittingSessions from session and group order and
            // re-sorted by date whenever LatestClientProfileSessionId is read. Fails if
            // BuildFittingSessions has not run yet.
            return
                fittingSessions.Select(s => s.SessionId).ToList();
        }

        /// <summary>
        ///     Persist the module specific data.
        /// </summary>
        /// <param name="value">Data to be saved.</param>
        public void SaveUserData(string value)
        {
            // Stored compressed. The plain string is cached only after the save completes, so a
            // failed save leaves the old cached value.
            byte[] bytes = Noah4DAOHelper.Compress(value);

            moduleAPI.SetUserSetupData(bytes).Wait();
            this.userData = value;
        }

        private int GetPatientId()
        {
            if (this.currentPatient == null)
            {
                // A patient is set in InitModule and refreshed on ClientUpdated; before that,
                // every caller of PatientId gets this exception.
                throw new OasDataProviderException("No current patient not found");
            }

            return this.currentPatient.Id;
        }

        public string UserData
        {
            get
            {
                // Already in cache
                if (!String.IsNullOrEmpty(this.userData))
                {
                    // Only a non-empty cached string short-circuits the server call.
                    return this.userData;
                }

                // Get user setup data
                // UserSetupType parameter is irrelevant because when a module
                // requires data from Noah, Noah knows what user setup type to
                // send.
                try
                {
                    // Blocks on the module API call.
                    byte[] bytes = moduleAPI.GetUserSetupData().Result;

                    // Null or zero-length data becomes an empty string, which the check above
                    // treats as uncached, so the next read asks the server again.
                    if (bytes != null && bytes.Length > 0)
                    {
                        this.userData = Noah4DAOHelper.Decompress(bytes);
                    }
                    else
                    {
                        this.userData = string.Empty;
                    }
                }
                catch (Exception e)
                {
                    this.LoggingService?.Error(String.Format(CultureInfo.InvariantCulture, EXCEPTION_FORMAT_STRING, e));
                    // Rethrown after logging; the cache is left unchanged.
                    throw;
                }

                return this.userData;
            }
        }

        #endregion

        #region Read Methods

        //
        // start of - GetSessionDate Method 
        //
        /// <summary>
        /// gets the session date.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <returns></returns>
        public DateTime GetSessionDate(ISessionId sessionId)
        {
            // First throws InvalidOperationException when no fitting session has this id.
            return fittingSessions.First(fs => fs.SessionId.Equals(sessionId)).SessionDate;
        }
        // end of - GetSessionDate Method 

        /// <summary>
        /// Gets the initial session identifier.
        /// </summary>
        /// <value>
        /// The initial session identifier.
        /// </value>
        public ISessionId InitialSessionId
        {
            get
            {
                SessionId sessionId = null;
                // Stays null when there is no initial action or sessions have not been built yet.
                if (this.initialAction != null && this.fittingSessions != null)
                {
                    // Both action groups go through TruncateMilliseconds before comparing, so
                    // values that are equal after that truncation match.
                    var initialActionGroup = this.initialAction.ActionGroup.TruncateMilliseconds();
                    SessionMapper fittingSession =
                        fittingSessions.FirstOrDefault(fs => fs.ActionGroup.TruncateMilliseconds() == initialActionGroup);
                    if (fittingSession != null)
                    {
                        sessionId = fittingSession.SessionId;
                    }
                }

                return sessionId;
            }
        }

        /// <summary>
        /// Gets the current session identifier.
        /// </summary>
        /// <value>
        /// The current session identifier.
        /// </value>
        public ISessionId CurrentSessionId
        {
            get { return this.activeSessionId; }
        }

        /// <summary>
        ///     Gets the Session Module Id.
        /// </summary>
        /// <param name="sessionId">
        ///     The session id.
        /// </param>
        /// <returns>
        ///     A Session Module Id.
        /// </returns>
        public int GetSessionModuleId(ISessionId sessionId)
        {
            // Stays 0 when sessions are unbuilt or the id is unknown; otherwise it is the module
            // id of whichever side's main action GetAny returns.
            int moduleSessionId = 0;
            SessionMapper fittingSession = fittingSessions?.FirstOrDefault(fs => fs.SessionId.Equals(sessionId));
            if (fittingSession != null)
            {
                moduleSessionId = fittingSession.MainAction.GetAny.ModuleId;
            }

            return moduleSessionId;
        }

        // start of - GetInstrumentSummary Method 
        //
        /// <summary>
        /// gets the instrument summary.
        /// </summary>
        /// <param name="side"></param>
        /// <param name="sessionId">The session id.</param>
        /// <returns></returns>
        public InstrumentSummary GetInstrumentSummary(StrictSide side, ISessionId sessionId)
        {
            InstrumentSummary instrumentSummary = null;
            SessionMapper fittingSession = fittingSessions.FirstOrDefault(fs => fs.SessionId.Equals(sessionId));
            // The side must hold a main action, because GetSelectionAction indexes it without a
            // check.
            if (fittingSession != null && fittingSession.MainAction.HasSide(side))
            {
                IAction selectionAction = GetSelectionAction(fittingSession, side);

                if (selectionAction != null)
                {
                    try
                    {
                        // Public data of the selection action holds the fixed-offset device
                        // description written by SaveSelection.
                        byte[] publicData = selectionAction.GetPublicData().Result;
                        //
                        // Format of data is assumed to be as follows:
                        //
                        //      | chars | type   | offset | name
                        //      |----------------------------------------------------
                        //      | 40    | string |   0    | device name (terminated by 0)
                        //      | 40    | string |  41    | device manufacturer (terminated by 0)
                        //      | 25    | string |  82    | device version (terminated by 0)
                        //      | 20    | string | 112    | device SN (terminated by 0)
                        //
                        var block = new BinaryBlock(publicData);

                        // The name is read from the first 41 bytes as UTF-8 and the serial number
                        // from bytes 112 to 132 as ASCII, the same fields SaveSelection writes.
                        string name = block.GetUtf8String(0, 41);
                        string serialNumber = block.GetAsciiString(112, 21);

                        // A summary is returned only if at least one of the two strings is
                        // non-empty; otherwise the result stays null.
                        if (!string.IsNullOrEmpty(name) || !string.IsNullOrEmpty(serialNumber))
                        {
                            instrumentSummary = new InstrumentSummary { Name = name, SerialNumber = serialNumber };
                        }
                    }
                    catch (Exception ex)
                    {
                        // Read or parse errors are logged and yield null.
                        this.LoggingService?.Error("GetInstrumentSummary-->", ex);
                    }
                }
            }

            return instrumentSummary;
        }
        // end of - GetInstrumentSummary Method 

        /// <summary>
        ///     gets the audiogram.
        /// </summary>
        /// <param name="sessionId">
        ///     The session id.
        /// </param>
        /// <returns>
        ///     The .
        /// </returns>
        public AudiogramData GetAudiogram(ISessionId sessionId)
        {
            // Returns an empty AudiogramData, not null, when the session has no referenced
            // audiogram.
            var audiogramData = new AudiogramData();

            IAction audiogramAction = this.GetAudiogramAction(sessionId);
            if (audiogramAction != null)
            {
                // Conversion failures inside NoahActionToAudiogramData give null here, replacing
                // the empty default.
                audiogramData = this.NoahActionToAudiogramData(audiogramAction);
            }

            return audiogramData;
        }

        public AudiogramData GetAudiogram(int officeAudiogramId)
        {
            // Searches all sessions of the patient for an audiogram action with this id; null when
            // none matches.
            IAction audiogram = this.GetAudiogramActions().FirstOrDefault(action => action.Id == officeAudiogramId);

            return audiogram == null ? null : this.NoahActionToAudiogramData(audiogram);
        }

        /// <summary>
        ///     gets the audiograms.
        /// </summary>
        public AudiogramData[] GetAudiograms()
        {
            // Every audiogram action is converted; actions whose conversion fails appear as null
            // elements of the array.
            return this.GetAudiogramActions().Select(action => this.NoahActionToAudiogramData(action)).ToArray();
        }

        /// <summary>
        ///     gets the latest audiogram.
        /// </summary>
        /// <returns>
        ///     The .
        /// </returns>
        public AudiogramData LatestAudiogram
        {
            get
            {
                AudiogramData audiogramData = null;
                IAction audiogramAction;

                // Sort by descending CreateDate to start highest CreateDate
                // Continue until an audiogram is found that has valid thresholds
                foreach (IAction action in this.GetSessions()
                    .SelectMany(s => s.Actions.Where(action => action.DataType.Code == Noah4DAOHelper.AudiogramActionType()))
                    .OrderByDescending(a => a.CreateDate)
                    .ToList())
                {
                    // Actions are visited newest CreateDate first; the first one whose conversion
                    // is not aided-only is returned.
                    var date = action.CreateDate;
                    if (action != null)
                    {
                        this.LoggingService.Debug($"Found in Noah {nameof(this.LatestAudiogram)} latestDate= {date}");
                    }

                    audiogramAction = action;
                    if (audiogramAction != null)
                    {
                        // Aided points are ignored for audiograms that no fitting session
                        // references. If that leaves no AC or BC thresholds, the audiogram is
                        // skipped and the next older one is tried.
                        bool ignoreAidedAudiograms = !this.AudiogramActionIsReferencedFromFittingSession(audiogramAction);
                        audiogramData = NoahActionToAudiogramData(audiogramAction, ignoreAidedAudiograms);
                    }

                    if (audiogramData != null && this.IsAudiogramWithAidedMeasurementsOnly(audiogramData))
                    {
                        audiogramData = null;
                        this.LoggingService.Debug("Latest audiogram skipped because it contains no hearing thresholds (AC or BC)");
                    }
                    else
                    {
                        // Also reached when conversion returned null, so a failed conversion ends
                        // the search with null.
                        return audiogramData;
                    }
                }
                
                // Null when every audiogram was skipped or there were none.
                return audiogramData;
            }
        }

        private bool IsAudiogramWithAidedMeasurementsOnly(AudiogramData audiogramData)
        {
            // All on an empty list is true, so an audiogram with no entries counts as having no
            // thresholds.
            bool audiogramWithoutThresholds = audiogramData.Audiogram.All(a => a.AC.IsEmpty() && a.BC.IsEmpty());
            // Both conditions are needed: for example, ignored aided points plus one entry with AC
            // data gives false, and the audiogram is kept.
            return audiogramData.HasIgnoredAidedMeasurementPoints && audiogramWithoutThresholds;
        }

        /// <summary>
        ///     Sets the active audiogram.
        /// </summary>
        /// <param name="audiogramData">
        ///     The a id.
        /// </param>
        /// <param name="sessionId">
        ///     The session Id.
        /// </param>
        public void SetActiveAudiogram(AudiogramData audiogramData, ISessionId sessionId)
        {
            // The static Equals form tolerates a null session id. Unknown sessions are ignored,
            // and a null audiogramData sets the session's audiogram reference to null.
            SessionMapper fittingSession =
                fittingSessions.FirstOrDefault(fs => Equals(fs.SessionId, sessionId));
            if (fittingSession != null)
            {
                fittingSession.AudiogramAction = GetAudiogramAction(audiogramData);
            }
        }

        /// <summary>
        ///     gets the latest dea measurement data.
        /// </summary>
        /// <returns>
        ///     The Datastructure.
        /// </returns>
        public IRemData GetLatestRemData()
        {
            // Accepts REM actions from any module.
            return this.GetLatestFilteredRemData(a => true);
        }

        public IRemData GetLatestRemDataByModuleId(int moduleId)
        {
            // Accepts only REM actions whose module id equals the given one exactly.
            return this.GetLatestFilteredRemData(a => a.ModuleId == moduleId);
        }

        private IRemData GetLatestFilteredRemData(Func<IAction, bool> filter)
        {
            // All actions of all sessions, in session and action order; the last matching REM
            // action per side is picked from this order.
            var allActions = this.GetSessions().SelectMany(s => s.Actions).ToList();
            var remData = new RemData();
            var remActionsList = new List<IAction>();
            foreach (var side in StrictSide.Sides)
            {
                try
                {
                    // Only actions with the REM type code of the current side.
                    remActionsList = allActions.Where(action => action.DataType.Code == Noah4DAOHelper.REMActionType(side)).ToList();
                }
                catch (NullReferenceException)
                {
                    // no audiogram found in Noah: remActionsList will be initialized as empty list above 
                }

                if (remActionsList.Count > 0)
                {
                    // The last action in list order that passes the filter is used, for example
                    // the last one from the requested module in GetLatestRemDataByModuleId.
                    IAction remAction = remActionsList.LastOrDefault(filter);
                    if (remAction != null)
                    {
                        // Creation date is the later of create and last-modified date. The entry
                        // is created before the format check, so format-501 actions still report
                        // date and module id without curves.
                        remData.MeasurementData[side] = new RealEarMeasurement
                        {
                            CreationDate = remAction.CreateDate < remAction.LastModifiedDate ? remAction.LastModifiedDate : remAction.CreateDate,
                            ModuleId = remAction.ModuleId
                        };

                        if (this.ShouldIgnoreDataInUnsupportedFormat(remAction)) continue;

                        // Asks the module API to convert the action to format 500 and parses its
                        // public data. RECD and REUR are set only when RemData500 reports them
                        // valid.
                        var remData500 = new RemData500(moduleAPI.ConvertAction(remAction, 500).Result?.GetPublicData().Result);

                        if (remData500.HasValidRECDData)
                        {
                            remData.MeasurementData[side].RECD = Noah4DAOHelper.ConvertRemMeasurementData(remData500.RECDData);
                        }

                        if (remData500.HasValidREURData)
                        {
                            remData.MeasurementData[side].REUR = Noah4DAOHelper.ConvertRemMeasurementData(remData500.REURData);
                        }
                    }
                }
            }

            return remData;
        }

        #endregion

        #region Write Methods

        /// <summary>
        ///     Builds the fitting sessions.
        /// </summary>
        /// <param name="connectionHandle">
        ///     The connection handle.
        /// </param>
        /// <exception cref="OasDataProviderException">If Sessionid has been found.</exception>
        public void BuildFittingSessions(ConnectionHandle connectionHandle)
        {
            // Replaces the whole session list; without a patient it stays empty and nothing is
            // logged.
            ConnectionHandle = connectionHandle;
            fittingSessions = new List<SessionMapper>();
            IReadOnlyList<ISession> sessions = this.GetSessions();

            if (sessions == null)
            {
                return;
            }

            // Add sessions in which an instrument was added to main session group
            foreach (ISession session in sessions)
            {
                bool isFittingSession = true;

                // Fitting actions of valid module ids, grouped by action group after
                // TruncateMilliseconds. Each group becomes one fitting session with up to one
                // action per side.
                IEnumerable<IGrouping<DateTime, IAction>> linkedActionsGroups = session.Actions
                    .Where(action => (action.DataType.Code == Noah4DAOHelper.FittingActionType(StrictSide.Right) ||
                                      action.DataType.Code == Noah4DAOHelper.FittingActionType(StrictSide.Left)) && this.IsValidModuleId(action.ModuleId))
                    .GroupBy(action => action.ActionGroup.TruncateMilliseconds());

                // A session without such fitting actions is built from selection actions instead,
                // using the same grouping.
                if (!linkedActionsGroups.Any())
                {
                    isFittingSession = false;

                    linkedActionsGroups = session.Actions
                        .Where(action => (action.DataType.Code == Noah4DAOHelper.SelectionActionType(StrictSide.Right) ||
                                          action.DataType.Code == Noah4DAOHelper.SelectionActionType(StrictSide.Left)) && this.IsValidModuleId(action.ModuleId))
                        .GroupBy(action => action.ActionGroup.TruncateMilliseconds());
                }

                foreach (IGrouping<DateTime, IAction> linkedActions in linkedActionsGroups)
                {
                    var selection = new Galmeria.Office.DataProvider.Sideable<IAction>();

                    foreach (StrictSide side in StrictSide.Sides)
                    {
                        // Each side takes the first action in the group with that side's code; a
                        // side may stay null when the group has only one ear.
                        short dataTypeCode = isFittingSession
                            ? Noah4DAOHelper.FittingActionType(side)
                            : Noah4DAOHelper.SelectionActionType(side);

                        selection[side] = linkedActions.FirstOrDefault(a => a.DataType.Code == dataTypeCode);
                    }

                    // The id combines the Noah session id with the id and Guid of whichever side's
                    // action GetAny yields, plus the connection handle.
                    var sessionId = new SessionId(
                        session.Id,
                        selection.GetAny.Id,
                        selection.GetAny.Guid,
                        connectionHandle);

                    var existingFittingSession =
                        fittingSessions.FirstOrDefault(fs => fs.SessionId.Equals(sessionId));

                    // A second group that produces an equal SessionId aborts the whole build with
                    // an exception.
                    if (existingFittingSession != null)
                    {
                        throw new OasDataProviderException("session Id " + sessionId.Id + " already exists ");
                    }

                    fittingSessions.Add(new SessionMapper(sessionId, selection, session, AllActions));
                }
            }

            // Add sessions in which a remote control or client profile were then added to mimic behavior of legacy Noah
            if (!fittingSessions.Any())
            {
                // Fallback used only when no session anywhere had fitting or selection groups:
                // client profile groups become sessions, with the profile stored in the Left slot.
                foreach (ISession session in sessions)
                {
                    foreach (
                        IGrouping<DateTime, IAction> linkedActionsGroups in
                            session.Actions.Where(
                                action =>
                                    action.DataType.Code == Noah4DAOHelper.ClientProfileActionType() &&
                                    IsValidModuleId(action.ModuleId)).GroupBy(action => action.ActionGroup.TruncateMilliseconds()))
                    {
                        var selection = new Galmeria.Office.DataProvider.Sideable<IAction>();

                        short dataTypeCode = Noah4DAOHelper.ClientProfileActionType();

                        selection[StrictSide.Left] = linkedActionsGroups.FirstOrDefault(a => a.DataType.Code == dataTypeCode);

                        var sessionId =
                            new SessionId(session.Id, selection.GetAny.Id, selection.GetAny.Guid, connectionHandle);

                        var existingFittingSession =
                            fittingSessions.FirstOrDefault(fs => fs.SessionId.Equals(sessionId));

                        if (existingFittingSession != null)
                        {
                            throw new OasDataProviderException("session Id " + sessionId.Id + " already exists ");
                        }

                        fittingSessions.Add(new SessionMapper(sessionId, selection, session, AllActions));
                    }
                }
            }

            // Debug dump of the result; it resolves referenced actions through AllActions.
            LogFittingSessions();
        }

        /// <summary>
        ///     Initializes this object from the given from XML.
        /// </summary>
        /// <param name="clientData">
        ///     The client data.
        /// </param>
        /// <returns>
        ///     The .
        /// </returns>
        public ClientData CreateClientData(ClientData clientData)
        {
            // Fills and returns the same instance that was passed in; without a current patient it
            // is returned unchanged.
            ClientData res = clientData;
            IPatient patient = this.currentPatient;

            if (patient == null)
            {
                return res;
            }

            res.LastName = patient.LastName;
            res.FirstName = patient.FirstName;
            // A missing patient number becomes the literal text Undefined.
            res.ClientNumber = patient.Number ?? "Undefined";
            res.Gender = patient.Gender;
            DateTime birthDate = patient.BirthDate;
            if (birthDate.Year > 0 &&
                birthDate.Month > 0 &&
                birthDate.Day > 0)
            {
                // The time of day is dropped from the birth date.
                res.BirthDate = new DateTime(birthDate.Year, birthDate.Month, birthDate.Day);
            }

            var createDate = patient.CreateDate;
            // Creation date is reduced to its date part in the same way, or becomes
            // DateTime.MinValue.
            res.CreationDate = createDate.Year > 0 && createDate.Month > 0 && createDate.Day > 0 ? new DateTime(createDate.Year, createDate.Month, createDate.Day) : DateTime.MinValue;

            res.Address1 = patient.Address1;
            res.Address2 = patient.Address2;
            res.Address3 = patient.Address3;
            res.CellPhone = patient.MobileTelephone;
            res.City = patient.City;
            res.Email = patient.Email;
            res.HomePhone = patient.HomeTelephone;
            res.Insurance1 = patient.Insurance1;
            res.Insurance2 = patient.Insurance2;
            res.Physician = patient.Physician;
            res.Referral = patient.Referral;
            res.SocialSecurity = patient.SSNumber;
            res.State = patient.Country;
            res.Title = patient.Title;
            res.WorkPhone = patient.WorkTelephone;
            res.ZipCode = patient.PostalCode;

            return res;
        } 

        #endregion

        #region Specific Methods

        //
        //start of - GetClientProfile Method 
        //
        /// <summary>
        /// gets the client profile.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <returns></returns>
        public DataProviderItem GetClientProfile(ISessionId sessionId)
        {
            DataProviderItem profile = null;

            IAction action = null;
            try
            {
                // A NullReferenceException anywhere in the lookup, including an unbuilt session
                // list, leaves action null and the result null.
                SessionMapper fittingSession = fittingSessions.FirstOrDefault(fs => fs.SessionId.Equals(sessionId));
                if (fittingSession != null)
                {
                    action = this.GetClientProfileAction(fittingSession);
                }
            }
            catch (NullReferenceException)
            {
                // no client profiles: session will be empty
            }

            if (action != null)
            {
                // The item id comes from GetDataItemId, so identical profile data keeps the same
                // id. The cast requires the caller's id to be a SessionId.
                profile = this.CreateDataItem(
                    action,
                    DataItemId.ClientProfile,
                    ((SessionId)sessionId).ConnectionHandle);
            }

            return profile;
        }
        // 
        //end of - GetClientProfile Method 
        //

        /// <summary>
        /// Gets the name of the machine where the Noah server is installed.
        /// </summary>
        /// <returns>The machine name of the Noah server or an empty string if the name cannot be retrieved.</returns>
        public string GetNoahServerMachineName()
        {
            // Forces the lazy NoahProperties load on first use.
            return this.NoahProperties.ServerMachineName;
        }


        /// <summary>
        /// Returns null when the session is unknown, has no FastView among its candidate actions,
        /// or a NullReferenceException occurs; other exceptions propagate.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031", Justification = "If anything goes wrong while retrieving or converting the FV, we log that error but return null")]
        public IOasFastViewData GetFastView(ISessionId sessionId)
        {
            try
            {
                SessionMapper fittingSession = fittingSessions.FirstOrDefault(fs => fs.SessionId.Equals(sessionId));
                if (fittingSession != null)
                {
                    // Calls GetFastView on candidate actions one at a time and stops at the first
                    // non-null result.
                    IFastView noahViewData = this.GetFastViewActions(fittingSession)
                        .Select(a => a.GetFastView().Result)
                        .FirstOrDefault(v => v != null);
                
                    if (noahViewData != null)
                    {
                        return new OasFastViewData(noahViewData.Data, ToOasFastViewFormat(noahViewData.Format));
                    }
                }
            }
            catch (NullReferenceException)
            {
                return null;
            }
        
            return null;
        }

        private static OasFastViewFormat ToOasFastViewFormat(NoahFastViewDataFormat format)
        {
            OasFastViewFormat oasFastViewFormat;
            // Matched by member name: a Noah format whose name has no counterpart becomes Unknown.
            if (Enum.TryParse(format.ToString(), out oasFastViewFormat))
            {
                return oasFastViewFormat;
            }

            return OasFastViewFormat.Unknown;
        }
        
        private static NoahFastViewDataFormat ToFastViewDataFormat(OasFastViewFormat format)
        {
            NoahFastViewDataFormat noahFastViewFormat;
            // On a failed parse, TryParse leaves the enum's default value, which is then returned.
            Enum.TryParse(format.ToString(), out noahFastViewFormat);
            return noahFastViewFormat;
        }

        //
        //start of - LatestClientProfileSessionId Method 
        //
        /// <summary>
        /// gets the latest client profile session id.
        /// </summary>
        public ISessionId LatestClientProfileSessionId
        {
            get 
            {
                SessionId sessionId = null;
                try
                {
                    // Sorts the shared list in place, ascending by SessionDate, so the order
                    // GetSessionIds returns changes after this read; the last entry is the newest
                    // session.
                    fittingSessions.Sort((mapper1, mapper2) => mapper1.SessionDate.CompareTo(mapper2.SessionDate));
                    SessionMapper fittingSession = fittingSessions.Last();
                    if (fittingSession != null)
                    {
                        sessionId = fittingSession.SessionId;
                    }
                }
                catch 
                {
                    
                }

                // Null when the list is empty (Last throws) or not built, because every exception
                // in the block above is swallowed.
                return sessionId;
            }
        }
        //
        //end of - LatestClientProfileSessionId Method 
        //
        //start of - GetSelection Method 
        //
        /// <summary>
        /// gets the selection.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="side"></param>
        /// <returns></returns>
        public DataProviderItem GetSelection(ISessionId sessionId, StrictSide side)
        {
            DataProviderItem selection = null;

            IAction action = null;
            try
            {
                SessionMapper fittingSession = fittingSessions.FirstOrDefault(fs => fs.SessionId.Equals(sessionId));
                // The side must exist. GetSelectionAction returns the selection action either
                // directly or through the fitting action's references.
                if (fittingSession != null && fittingSession.MainAction.HasSide(side))
                {
                    action = this.GetSelectionAction(fittingSession, side);
                }
            }
            catch (NullReferenceException)
            {
                // no selection data: action will be null 
            }

            if (action != null)
            {
                selection = this.CreateDataItem(
                    action,
                    DataItemId.SelectionData,
                    ((SessionId)sessionId).ConnectionHandle);
            }

            return selection;
        }
        // 
        //end of - GetSelection Method 
        //

        //
        //start of - GetFitting Method 
        //
        /// <summary>
        /// gets the fitting.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="side"></param>
        /// <returns></returns>
        public DataProviderItem GetFitting(ISessionId sessionId, StrictSide side)
        {
            DataProviderItem fitting = null;

            IAction action = null;
            try
            {
                SessionMapper fittingSession =
                    fittingSessions.FirstOrDefault(fs => fs.SessionId.Equals(sessionId));

                // The side's main action must itself be a fitting action of that side from a valid
                // module; selection-only sessions therefore yield null here.
                if (fittingSession != null &&
                    fittingSession.MainAction.HasSide(side) &&
                    fittingSession.MainAction[side].DataType.Code == Noah4DAOHelper.FittingActionType(side) &&
                    IsValidModuleId(fittingSession.MainAction[side].ModuleId))
                {
                    action = fittingSession.MainAction[side];
                }
            }
            catch (NullReferenceException)
            {
                // no fitting data: action will be null
            }

            if (action != null)
            {
                fitting = this.CreateDataItem(
                    action,
                    DataItemId.FittingData,
                    ((SessionId)sessionId).ConnectionHandle);
            }

            return fitting;
        }
        //
        //end of - GetFitting Method 
        //
        
        //
        // start of - GetRemoteControl Method 
        //
        /// <summary>
        /// gets the remote control.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <returns></returns>
        public DataProviderItem GetRemoteControl(ISessionId sessionId)
        {
            DataProviderItem remoteControl = null;
            IAction action = null;

            try
            {
                SessionMapper fittingSession = fittingSessions.FirstOrDefault(fs => fs.SessionId.Equals(sessionId));

                // There is no 'type' attribute in product data version 0.1
                // This method can also be called for Audiomate
                if (fittingSession != null)
                {
                    // Searches only the referenced actions of GetAny's main action, resolved
                    // through AllActions, for a remote control action of a valid module.
                    action = GetActionsList(fittingSession.MainAction.GetAny.ReferencedActions).FirstOrDefault(
                        action =>
                            IsValidModuleId(action.ModuleId) &&
                            action.DataType.Code == Noah4DAOHelper.RemoteControlActionType());
                }
            }
            catch (NullReferenceException)
            {
                // no remote control data: action will be null
            }

            if (action != null)
            {
                remoteControl = this.CreateDataItem(action, DataItemId.RemoteControl, ((SessionId)sessionId).ConnectionHandle);
            }

            return remoteControl;
        } 
        /// <summary>
        ///     Gets all instrument loggings.
        /// </summary>
        /// <param name="connectionHandle">
        ///     The connection Handle.
        /// </param>
        /// <returns>
        ///     The all instrument loggings.
        /// </returns>
        public IList<IDataProviderItem> GetAllInstrumentLoggings(ConnectionHandle connectionHandle)
        {
            IList<IDataProviderItem> dataLoggingItems = new List<IDataProviderItem>();

            var finalActions = new List<IAction>();
            try
            {
                // Instrument logging actions of valid modules across all sessions; a
                // NullReferenceException leaves the list empty.
                finalActions =
                    this.GetSessions()
                        .SelectMany(
                            s =>
                                s.Actions.Where(
                                    action =>
                                        IsValidModuleId(action.ModuleId) &&
                                        action.DataType.Code == Noah4DAOHelper.InstrumentLoggingActionType()))
                        .ToList();
            }
            catch (NullReferenceException)
            {
                // no data logging data: final actions will be an empty list
            }

            for (int index = 0; index < finalActions.Count; index++)
            {
                // Ids here are list positions 1, 2, 3 and so on, not content-based ids from
                // GetDataItemId.
                DataProviderItem dataLoggingItem = CreateDataItem(
                    finalActions[index], 
                    DataItemId.DataLogging, 
                    connectionHandle, 
                    index + 1);
                dataLoggingItems.Add(dataLoggingItem);
            }

            return dataLoggingItems;
        }


        /// <summary>
        ///     Gets the in situ RECD measurements.
        /// </summary>
        /// <param name="connectionHandle">
        ///     The connection Handle.
        /// </param>
        /// <returns>
        ///     The .
        /// </returns>
        public IList<IDataProviderItem> GetAllInSituRECDMeasurementData(ConnectionHandle connectionHandle)
        {
            IList<IDataProviderItem> inSituRECDMeasurements = new List<IDataProviderItem>();

            var allInSituActions = new List<IAction>();
            try
            {
                allInSituActions =
                    this.GetSessions()
                        .SelectMany(
                            s =>
                                s.Actions.Where(
                                    action =>
                                        IsValidModuleId(action.ModuleId) && 
                                        action.DataType.Code == Noah4DAOHelper.InSituRecdActionType()))
                        .ToList();
            }
            catch (NullReferenceException)
            {
                // no data logging data: allInSituActions will be an empty list
            }

            // Returns the empty list early; the loop below would produce the same result.
            if (allInSituActions.Count <= 0)
            {
                return inSituRECDMeasurements;
            }

            for (int index = 0; index < allInSituActions.Count; index++)
            {
                // Ids are positions in list order, as in GetAllInstrumentLoggings.
                DataProviderItem inSituMeasurementItem = CreateDataItem(
                    allInSituActions[index], 
                    DataItemId.InSituRECDMeasurement, 
                    connectionHandle,
                    index + 1);

                inSituRECDMeasurements.Add(inSituMeasurementItem);
            }

            return inSituRECDMeasurements;
        }

        public void AddInSituRECDMeasurementData(DataProviderItem data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // Stored compressed as private data, with no public data, public format 100 and the
            // hidden flag set.
            var allData = Noah4DAOHelper.Compress(data.Data);
            var newAction = CreateNewAction(Noah4DAOHelper.InSituRecdActionType(), data.Description, data.CreationDate, null,
                                            100, allData, data.DataFormatVersion, null, true);

            // SaveAction returns the new action id. The action is then read back from the current
            // session and cached, so later reference lookups can find it.
            var actionId = this.moduleAPI.SaveAction(newAction).Result;
            AllActions.Add(actionId, GetActionById(actionId));
        }

        // start of - GetData Method 
        //
        /// <summary>
        /// gets the data item type used for initial data load.
        /// </summary>
        public DataItemId? GetInitialDataItemType
        {
            get
            {
                return this.InitialDataItemType;
            }
        }
        // end of - GetData Method 

        /// <summary>
        /// Sets the active session.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        public bool SetActiveSession(ISessionId sessionId)
        {
            // A null id is rejected without touching the active session.
            if (sessionId == null)
            {
                return false;
            }
            SessionMapper fittingSession =
                       fittingSessions?.FirstOrDefault(fs => fs.SessionId.Equals(sessionId));

            if (fittingSession != null)
            {
                // Only sides that hold a main action are checked, in StrictSide.Sides order.
                foreach (var side in StrictSide.Sides.Where(side => fittingSession.MainAction.HasSide(side)))
                {
                    // The action must come from exactly this module id, not just the same
                    // manufacturer, and be a fitting or selection action of either side;
                    // client-profile sessions therefore never become active.
                    if (fittingSession.MainAction[side].ModuleId == ModuleId)
                    {
                        if (fittingSession.MainAction[side].DataType.Code == Noah4DAOHelper.FittingActionType(StrictSide.Right)
                            || fittingSession.MainAction[side].DataType.Code == Noah4DAOHelper.FittingActionType(StrictSide.Left)
                            || fittingSession.MainAction[side].DataType.Code == Noah4DAOHelper.SelectionActionType(StrictSide.Right)
                            || fittingSession.MainAction[side].DataType.Code == Noah4DAOHelper.SelectionActionType(StrictSide.Left))
                        {
                            this.activeSessionId = fittingSession.SessionId;
                            return true;
                        }
                    }
                }
            }
             // An unknown id, an unbuilt list or no qualifying side leaves the active session
             // unchanged.
             return false;
        }

        //
        //start of - SaveClientProfile Method 
        //
        /// <summary>
        /// saves the client profile to .
        /// </summary>
        /// <param name="data">The client profile data.</param>
        /// <param name="audiogramData"></param>
        /// <exception cref="ArgumentNullException">If data is null the exception is thrown.</exception>
        public void SaveClientProfile(DataProviderItem data, AudiogramData audiogramData, IOasFastViewData fastView)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // The profile text is stored compressed as private data; there is no public data.
            var compressedData = Noah4DAOHelper.Compress(data.Data);
            INewAction newAction = this.CreateNewAction(
                Noah4DAOHelper.ClientProfileActionType(),
                data.Description,
                data.CreationDate,
                null,                   // No side for now 
                100,                    // No format for now 
                compressedData,
                data.DataFormatVersion,
                fastView,
                false);

            // When the audiogram is found among the patient's actions, its id becomes a referenced
            // action; a null audiogramData adds nothing.
            IAction audiogramAction = GetAudiogramAction(audiogramData);
            if (audiogramAction != null)
            {
                AddReferencedAction(newAction, audiogramAction.Id);
            }

            int actionId = this.moduleAPI.SaveAction(newAction).Result;
            // Read back from the current session and cached, so GetActionsList can resolve it
            // later.
            AllActions.Add(actionId, GetActionById(actionId));
        }
        // 
        //end of - SaveClientProfile Method 
        //

        //
        //start of - SaveSelection Method 
        //
        // Set all parameters of the reference instrument action
        //
        /// <summary>
        /// saves the instrument selection to Noah.
        /// </summary>
        /// <param name="data">The instrument selection.</param>
        /// <param name="side"></param>
        /// <param name="instrumentSummary">The instrument summary.</param>
        /// <param name="audiogramData">The audiogram data.</param>
        /// <param name="fastView">The FastView data</param>
        /// <param name="updateTime">The time the selection was updated (to be used also for mapping to audiogram etc)</param>
        /// <exception cref="ArgumentNullException">If data is null the exception is thrown.</exception>
        public void SaveSelection(DataProviderItem data, StrictSide side, 
                                  IInstrumentSummary instrumentSummary, AudiogramData audiogramData, 
                                  IOasFastViewData fastView,
                                  DateTime updateTime)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // Width of the name field; GetInstrumentSummary reads the same 41 bytes.
            var descriptionBytesSize = 41;      // Must match with Noah 4

            string name = instrumentSummary?.Name ?? string.Empty;
            string serialNumber = instrumentSummary?.SerialNumber ?? string.Empty;

            // 144-byte public data block: the name goes at offset 0 as UTF-8 and the serial number
            // at offset 112 in 21 ASCII bytes; no other field is written here.
            var block = new BinaryBlock(144);

            // Name + manufacturer
            block.SetUtf8String(0, descriptionBytesSize, name);

            // SN
            block.SetAsciiString(112, 21, serialNumber);

            byte[] description = block.GetAllBytes();

            // Private data is the compressed payload.
            var encryptedData = Noah4DAOHelper.Compress(data.Data);

            // The action date is updateTime, not data.CreationDate.
            INewAction newAction = CreateNewAction(
                Noah4DAOHelper.SelectionActionType(side),
                data.Description,
                updateTime,
                description,
                100,         // No format for now 
                encryptedData,
                data.DataFormatVersion,
                fastView,
                false);        // Visible

            IAction audiogramAction = GetAudiogramAction(audiogramData);
            if (audiogramAction != null)
            {
                AddReferencedAction(newAction, audiogramAction.Id);
            }

            // The client profile is looked up by data.CreationDate, so the two dates may differ. A
            // profile whose action group matches that date is referenced.
            IAction clientProfileAction =
                this.GetActionInSessions(Noah4DAOHelper.ClientProfileActionType(), data.CreationDate);

            if (clientProfileAction != null)
            {
                AddReferencedAction(newAction, clientProfileAction.Id);
            }

            int actionId = this.moduleAPI.SaveAction(newAction).Result;
            AllActions.Add(actionId, GetActionById(actionId));
        }
        // 
        //end of - SaveSelection Method 
        //

        //
        //start of - SaveFitting Method 
        //
        // All informatoin from instrument assigment do not change after creation, therefore we are interested only 
        // in Guid of reference action.
        //
        /// <summary>
        /// saves the fitting to Noah.
        /// </summary>
        /// <param name="data">The fitting data.</param>
        /// <param name="side"></param>
        /// <param name="audiogramData">The audiogram data.</param>
        /// <param name="fastView">The FastView image.</param>
        /// <exception cref="ArgumentNullException">If data is null the exception is thrown.</exception>
        public void SaveFitting(DataProviderItem data, StrictSide side, AudiogramData audiogramData, IOasFastViewData fastView)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            // Private data is the compressed fitting payload; public data stays empty.
            var encryptedData = Noah4DAOHelper.Compress(data.Data);

            INewAction newAction = CreateNewAction(
                Noah4DAOHelper.FittingActionType(side),
                data.Description,
                data.CreationDate,
                null,                  // No side for now 
                100,                   // No format for now 
                encryptedData,
                data.DataFormatVersion,
                fastView,
                false);                 // Visible

            // Referenced actions are appended in this order: audiogram, client profile, same-side
            // selection, remote control. Each one is added only if found.
            IAction audiogramAction = GetAudiogramAction(audiogramData);
            if (audiogramAction != null)
            {
                AddReferencedAction(newAction, audiogramAction.Id);
            }

            IAction clientProfileAction = GetActionInSessions(Noah4DAOHelper.ClientProfileActionType(), data.CreationDate);
            if (clientProfileAction != null)
            {
                AddReferencedAction(newAction, clientProfileAction.Id);
            }

            // The selection of the same side with a matching action group becomes a reference;
            // GetSelectionAction later finds it through these references.
            IAction selectionDataAction =
                GetActionInSessions(Noah4DAOHelper.SelectionActionType(side), data.CreationDate);

            if (selectionDataAction != null)
            {
                AddReferencedAction(newAction, selectionDataAction.Id);
            }

            IAction remoteControlAction =
                GetActionInSessions(Noah4DAOHelper.RemoteControlActionType(), data.CreationDate);

            if (remoteControlAction != null)
            {
                AddReferencedAction(newAction, remoteControlAction.Id);
            }

            int actionId = this.moduleAPI.SaveAction(newAction).Result;
            // Cached right after the save, like the other save methods.
            AllActions.Add(actionId, GetActionById(actionId));
        }
        // 
        //end of - SaveFitting Method 
        //

        //
        //start of - AddSession Method 
        //
        /// <summary>
        /// Adds a new session to .
        /// </summary>
        /// <param name="sessionData">The session data.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">If data SessionData object is null the exception is thrown.</exception>
        public ISessionId AddSession(ISessionData sessionData)
        {
            if (sessionData == null)
            {
                throw new ArgumentNullException(nameof(sessionData));
            }

            var mainActions = new Galmeria.Office.DataProvider.Sideable<IAction>();
            foreach (StrictSide side in StrictSide.Sides)
            {
                // Per side, the precedence is fitting, then selection, then client profile action,
                // each matched by the summary's creation date against the action group.
                mainActions[side] =
                    GetActionInSessions(Noah4DAOHelper.FittingActionType(side), sessionData.SessionSummary.CreationDate) ??
                    GetActionInSessions(Noah4DAOHelper.SelectionActionType(side), sessionData.SessionSummary.CreationDate) ??
                    GetActionInSessions(
                        Noah4DAOHelper.ClientProfileActionType(),
                        sessionData.SessionSummary.CreationDate);

                if (mainActions[side] != null)
                {
                    this.LoggingService?.Debug(" main action for side " + side + " code= " + mainActions[side].DataType.Code + " index= " + mainActions[side].Id);
                }
            }

            // GetAny picks whichever side has an action; its id and Guid form the session id
            // together with the last listed server session.
            IAction mainAction = mainActions.GetAny;

            IReadOnlyList<ISession> sessions = this.GetSessions();
            ISession session = null;
            // The last session the server lists is taken as the session the actions belong to.
            if (sessions.Count > 0)
            {
                session = sessions[sessions.Count - 1];
            }

            // The mapper is built with the current session object, while the id uses the last
            // listed session; the debug line logs both ids.
            ISession currentSession = this.moduleAPI.GetCurrentSession().Result;
            if (this.LoggingService != null)
            {
                this.LoggingService.Debug($" session id= {session?.Id} moduleAPI.CurrentSession.Id= {currentSession.Id}");
            }

            var sessionId = new SessionId(session.Id, mainAction.Id, mainAction.Guid, ConnectionHandle);

            SessionMapper fittingSession =
                fittingSessions.FirstOrDefault(fs => fs.SessionId.Equals(sessionId));

            // An equal id already in the list aborts with an exception before anything is added.
            if (fittingSession != null)
            {
                throw new OasDataProviderException("session Id " + sessionId.Id + " already exists ");
            }

            // After a instrument selection has been stored, this session can be added.
            fittingSessions.Add(new SessionMapper(sessionId, mainActions, currentSession, AllActions));

            //
            // UI design considerations
            // For indicating that data for fitting session was exchanged
            //
            // New in session data are updated directly to session map
            // besides was Id assigned from cache automatically
            // 
            foreach (IDataProviderItem item in sessionData.CommonData)
            {
                // Items get content-based ids from the shared dataIds map, so an item whose data
                // equals an earlier read item gets the same id.
                item.SetId(this.GetDataItemId(item.Data));
            }

            foreach (IEnumerable<IDataProviderItem> items in sessionData.Data)
            {
                foreach (IDataProviderItem item in items)
                {
                    // Whatever data item extend, the Id is based on all (current) data
                    item.SetId(this.GetDataItemId(item.Data));
                }
            }

            return sessionId;
        }
        // 
        //end of - AddSession Method 
        //

        //
        //start of - SaveRemoteControl Method 
        //
        // Set all parameters of the reference instrument action
        //
        /// <summary>
        /// saves the remote control to .
        /// </summary>
        /// <param name="data">The remote control data.</param>
        /// <param name="externalDeviceSummary">The remote control Summary.</param>
        /// <param name="fastView">The FastView data</param>
        /// <exception cref="ArgumentNullException">If data is null the exception is thrown.</exception>
        public void SaveRemoteControl(DataProviderItem data, IExternalDeviceSummary externalDeviceSummary, IOasFastViewData fastView)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            string name = string.Empty;

            if (!string.IsNullOrEmpty(externalDeviceSummary?.Name))
            {
                name = externalDeviceSummary.Name;
            }

            string serialNumber = string.Empty;

            if (!string.IsNullOrEmpty(externalDeviceSummary?.SerialNumber))
            {
                serialNumber = externalDeviceSummary.SerialNumber;
            }

            // 75-byte block: the name goes in 41 ASCII bytes at offset 0 and the serial number in
            // 21 ASCII bytes at offset 41.
            var block = new BinaryBlock(41 + 21 + 10 + 1 + 2);

            // Name + manufacturer
            block.SetAsciiString(0, 41, name);

            // SN
            block.SetAsciiString(41, 21, serialNumber);

            byte[] description = block.GetAllBytes();

            var encryptedData = Noah4DAOHelper.Compress(data.Data);

            INewAction newAction = CreateNewAction(
                Noah4DAOHelper.RemoteControlActionType(),
                data.Description,
                data.CreationDate,
                description,
                100,         // No format for now 
                encryptedData,
                data.DataFormatVersion,
                fastView,
                false);     // Visible

            // Referenced Actions
            IAction clientProfileAction =
                this.GetActionInSessions(Noah4DAOHelper.ClientProfileActionType(), data.CreationDate);

            if (clientProfileAction != null)
            {
                AddReferencedAction(newAction, clientProfileAction.Id);
            }

            // Selections of both sides with a matching action group are referenced, so one remote
            // control links to both instruments.
            foreach (StrictSide side in StrictSide.Sides)
            {
                IAction selectionDataAction =
                    this.GetActionInSessions(Noah4DAOHelper.SelectionActionType(side), data.CreationDate);

                if (selectionDataAction != null)
                {
                    AddReferencedAction(newAction, selectionDataAction.Id);
                    newAction.ReferencedActions.ToList().Add(selectionDataAction.Id);
                }
            }

            int actionId = this.moduleAPI.SaveAction(newAction).Result;
            AllActions.Add(actionId, GetActionById(actionId));
        }

        //
        //start of - SaveInstrumentLogging Method 
        //
        /// <summary>
        /// saves the instrument logging to Noah.
        /// </summary>
        /// <param name="data">The instrument logging.</param>
        /// <param name="fastView">The FastView data</param>
        /// <exception cref="SaveInstrumentLoggingException">If error occured the exception is thrown. </exception>
        public void SaveInstrumentLogging(DataProviderItem data, IOasFastViewData fastView)
        {
            // Any failure, including a null argument, is replaced by a new
            // SaveInstrumentLoggingException.
            try
            {
                if (data == null)
                {
                    throw new ArgumentNullException(nameof(data));
                }

                var encryptedData = Noah4DAOHelper.Compress(data.Data);

                // Saved hidden, like the in-situ RECD measurements.
                INewAction newAction = this.CreateNewAction(
                    Noah4DAOHelper.InstrumentLoggingActionType(),
                    data.Description,
                    data.CreationDate,
                    null,                  // No side for now 
                    100,                   // No format for now 
                    encryptedData,
                    data.DataFormatVersion,
                    fastView,
                    true);

                int actionId = this.moduleAPI.SaveAction(newAction).Result;
                AllActions.Add(actionId, GetActionById(actionId));
            }
            catch
            {
                throw new SaveInstrumentLoggingException();
            }
        } 
        #endregion

        

        public void DisconnectRequestReply(bool accept)
        {
            // Answers a pending AcceptToDisconnect request raised through DisconnectRequest.
            this.moduleAPI.AcceptToDisconnectCallBack(accept).Wait();
        }

        public void SwitchPatientRequestReply(bool accept)
        {
            // The flag is set before answering, so a ConnectionLost that follows an accepted
            // switch completes the switch instead of disconnecting.
            this.pendingNoahClientSwitch = accept;
            this.moduleAPI.CanSwitchPatientCallBack(accept).Wait();
        }

        /// <summary>
        /// Detaches the handler and disposes the API but keeps the field set; Dispose is what
        /// clears it.
        /// </summary>
        public void Close()
        {
            if (this.moduleAPI == null)
            {
                return;
            }

            this.moduleAPI.EventReceived -= ModuleAPIOnEventReceived;
            this.moduleAPI.Dispose();
        }

        #region private methods and async events

        private void BuildAllActionsList()
        {
            if (this.LoggingService != null)
            {
                this.LoggingService.Debug("BuildAllActionsList reading all actions from all sessions for current patient");
            }

            // ToDictionary throws on duplicate action ids. It needs a patient, since GetSessions
            // returns null otherwise.
            this.AllActions = this.GetSessions().SelectMany(x => x.Actions).ToDictionary(a => a.Id, a => a);

            if (this.LoggingService != null)
            {
                this.LoggingService.Debug("BuildAllActionsList finished");
            }

        }

        /// <summary>
        /// Converts Noah actions to business objects audiogram object  
        /// </summary>
        /// <param name="audiogramAction">The Noah Audiogram Action</param>
        /// <returns>The Audiogram object</returns>
        private AudiogramData NoahActionToAudiogramData(IAction audiogramAction, bool ignoreAidedAudiograms = false)
        {
            // The lambda overload builds the message only if the logger evaluates it.
            this.LoggingService?.Debug(() => $"[NoahAudiogram] Execute {nameof(this.NoahActionToAudiogramData)} -- AudiogramAction: ID={audiogramAction.Id}, CreationDate={audiogramAction.CreateDate}, LastModificationDate={audiogramAction.LastModifiedDate}");

            var moduleId = audiogramAction.ModuleId;

            // The base object carries date, id and module id; the format-specific converters fill
            // thresholds into it.
            var audiogramData = new AudiogramData()
            {
                CreationDate = SelectProperDate(audiogramAction),
                Id = audiogramAction.Id,
                ModuleId = moduleId
            };

            try
            {
                // Format 500 and above is XML; below 500 it is a binary block.
                var audiogramFormatVersion = audiogramAction.DataType.Format;
                this.LoggingService?.Debug(() => $"[NoahAudiogram] Audiogram Format from NOAH: {audiogramFormatVersion}");

                // Data format >= 500 => XML format
                if (audiogramFormatVersion >= 500) 
                {
                    byte[] bytes ;
                    // Formats other than 502 are first converted to 502 by the module API; for
                    // example, both 500 and 503 go through ConvertAction.
                    if (audiogramFormatVersion != 502)
                    {
                        try
                        {
                            bytes = this.moduleAPI.ConvertAction(audiogramAction, 502).Result?.GetPublicData().Result;
                            this.LoggingService?.Debug(() => "[NoahAudiogram] Audiogram Converted to format 502");

                        }
                        catch (Exception ex)
                        {
                            LoggingService?.Error($"[NoahAudiogram] Error converting NOAH action to audiogram data: {ex}");

                            // Fallback when conversion fails: the raw data is parsed as format 500
                            // XML after the &#x0; character reference is turned into the text
                            // [0x00] and NUL characters are removed, since XML parsing rejects
                            // both.
                            bytes = audiogramAction.GetPublicData().Result;
                            var audiogramNoSpecialMeasurements = NoahAudiogramFormat500.NoahActionToAudiogramData(XDocument.Parse(Encoding.UTF8.GetString(bytes).Replace("&#x0;","[0x00]").Replace("\0", string.Empty)), audiogramData, ignoreAidedAudiograms);
                            this.LoggingService?.Debug(() => "[NoahAudiogram] Audiogram recovered in format 500");
                            return audiogramNoSpecialMeasurements as AudiogramData;
                        }
                    }
                    else
                    {
                        bytes = audiogramAction.GetPublicData().Result;
                    }
                   
                    // Format 502 data, converted or original, goes to the 502 parser with the same
                    // ignore flag.
                    return NoahAudiogramFormat502.NoahActionToAudiogramData(bytes, audiogramData,ignoreAidedAudiograms) as AudiogramData;
                }

                // Data format < 500 => binary block   
                var data = audiogramAction.GetPublicData().Result;
                // Formats below 500, for example 100 or 200, are parsed from the binary public
                // data; null data falls through to return null.
                if (data != null)
                {
                    var publicData = new BinaryBlock(data);
                    this.LoggingService?.Debug(() => "[NoahAudiogram] Audiogram read as format 100/200");
                    return NoahAudiogramFormat100And200.NoahActionToAudiogramData(publicData, audiogramFormatVersion, audiogramData,ignoreAidedAudiograms) as AudiogramData;
                }
            }
            catch (Exception ex)
            {
                // Any conversion error is logged and gives null, which LatestAudiogram and
                // GetAudiograms pass on.
                LoggingService?.Error($"[NoahAudiogram] Error converting XML audiogram to audiogram data: {ex}");
            }

            return null;

        }

        private static DateTime SelectProperDate(IAction audiogramAction)
        {
            // DateTime.MinValue marks a never-modified action, so its creation date is used
            // instead.
            if (audiogramAction.LastModifiedDate == DateTime.MinValue)
            {
                return audiogramAction.CreateDate;
            }

            return audiogramAction.LastModifiedDate;
        }

        private void AssignFastData(INewAction action, IOasFastViewData fastView)
        {
            if (fastView != null)
            {
                // MaxFastViewSize is int.MaxValue when the server reports no limit. For example, a
                // 70000-byte image against a 65536 limit throws InvalidOperationException before
                // anything is saved.
                if (fastView.Data.Count > this.MaxFastViewSize)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "FastView data cannot exceed {0} bytes", MaxFastViewSize));
                }
                // The format is mapped by enum name, and the data is copied into an array.
                action.SetFastView(ToFastViewDataFormat(fastView.Format), fastView.Data.ToArray()); 
            }
        }

        private INewAction CreateNewAction(short actionType,
                                            string description,
                                            DateTime creationDate,
                                            byte[] publicData,
                                            int publicFormat,
                                            byte[] privateData,
                                            int privateFormat,
                                            IOasFastViewData fastView,
                                            bool isHidden)
        {
            INewAction newAction = moduleAPI.CreateAction(actionType,
                                                          description,
                                                          creationDate,
                                                          publicData,
                                                          publicFormat,
                                                          privateData,
                                                          privateFormat,
                                                          isHidden);
            // On servers older than 4.7 the fastView argument is dropped without error.
            if (this.IsFastViewAvailable())
            {
                AssignFastData(newAction, fastView);
            }

            return newAction;
        }

        /// <summary>
        /// logs the fitting sessions.
        /// </summary>
        private void LogFittingSessions()
        {
            if (this.LoggingService == null)
            {
                return;
            }

            // The whole dump is skipped unless debug logging is on, since it walks every session
            // and reference.
            if (!this.LoggingService.IsDebugEnabled)
            {
                return;
            }

            foreach (SessionMapper fittingSession in fittingSessions)
            {
                this.LoggingService.Debug("New session");
                string loggingString = string.Format(CultureInfo.InvariantCulture, "Fitting sessionId={0}, index={1} date={2} actionGroup={3}, Noah session date={4} Noah session index={5}", fittingSession.SessionId.Id, fittingSession.SessionId.ActionId, fittingSession.SessionDate, fittingSession.ActionGroup, fittingSession.NoahSession.CreateDate, fittingSession.NoahSession.Id);
                this.LoggingService.Debug(loggingString);
                ISideable<IAction> mainAction = fittingSession.MainAction;

                foreach (StrictSide side in StrictSide.Sides)
                {
                    if (mainAction.HasSide(side))
                    {
                        loggingString = string.Format(CultureInfo.InvariantCulture, "Fitting session action: side={0} {1} [{2}] ModuleId={3} Index={4} Format={5} Date={6} ActionGroup={7}", side, mainAction[side].Description, mainAction[side].Id, mainAction[side].ModuleId, mainAction[side].Id, mainAction[side].DataType.Format, mainAction[side].CreateDate, mainAction[side].ActionGroup);
                        this.LoggingService.Debug(loggingString);

                        if (mainAction[side].ReferencedActions != null)
                        {
                            loggingString =
                                string.Format(CultureInfo.InvariantCulture, "has {0} reference actions:", mainAction[side].ReferencedActions.Length);
                            this.LoggingService.Debug(loggingString);
                            foreach (int actionId in mainAction[side].ReferencedActions)
                            {
                                IAction action;
                                // Missing ids are logged rather than skipped, which shows
                                // references that AllActions lacks.
                                if (AllActions.TryGetValue(actionId, out action))
                                {
                                    loggingString = string.Format(CultureInfo.InvariantCulture, "reference action {0} index={1} format={2} date={3} ActionGroup={4}", action.Description, action.Id, action.DataType.Format, action.CreateDate, action.ActionGroup);
                                    this.LoggingService.Debug(loggingString);
                                }
                                else
                                {
                                    this.LoggingService.Debug($"reference action {actionId} is missing");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// adds the referenced action.
        /// regarding the instrument assignment it would have been nicer to have a sideable method
        /// for adding referenced actions. but we cannot change the noah4 module api
        /// and the member referenced actions is read only also we doesnt want to build a new structure 
        /// at the moment!!!
        /// </summary>
        /// <param name="action">to be filled in action.</param>
        /// <param name="referenceActionId">The reference action id.</param>
        private static void AddReferencedAction(INewAction action, int referenceActionId)
        {
            // ReferencedActions cannot be extended in place, so the array is copied, extended and
            // set back; two calls append two ids in call order.
            List<int> referencedActions = action.ReferencedActions.ToList();
            referencedActions.Add(referenceActionId);

            action.SetReferencedActions(referencedActions.ToArray());
        }


        /// <summary>
        /// gets the action by id.from all object cached actions
        /// Optimized access to get single action without (cached) sessions reload from Noah inside of the Module API
        /// </summary>
        /// <param name="id">The id of action.</param>
        /// <returns>
        /// if there is no action IAction the null reference is returned. 
        /// </returns>
        private IAction GetActionById(int id)
        {
            // Looks only in the current session; an id found nowhere there gives null.
            return  this.moduleAPI.GetCurrentSession().Result.Actions.FirstOrDefault(a => a.Id == id);
        }

        /// <summary>
        /// The ModuleApi notification event handler.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void ModuleAPIOnEventReceived(object sender, NoahNotificationEventArgs e)
        {
            try
            {
                this.LoggingService?.Debug(String.Format(CultureInfo.InvariantCulture, "Notification from ModuleAPI {0}", e.NotificationType));

                // Callback requests are matched by string before the notification type; the switch
                // runs only when neither request is present.
                if (e.ICallbackHandlerRequest == "CanSwitchPatient")
                {
                    this.OnSwitchPatientRequest(this, EventArgs.Empty);
                }
                else if (e.ICallbackHandlerRequest == "AcceptToDisconnect")
                {
                    this.OnDisconnectRequest(this, EventArgs.Empty);
                }
                else

                    switch (e.NotificationType)
                    {
                        // Either finishes an accepted patient switch or drops the connection; see
                        // DisconnectFromNoah.
                        case NoahNotificationType.ConnectionLost:
                            DisconnectFromNoah();
                            break;
                        case NoahNotificationType.SessionRemoved:
                            SessionRemovedEventHandler(e.SessionId);
                            break;
                        case NoahNotificationType.ActionRemoved:
                            ActionRemovedEventHandler(e.SessionId, e.ActionId);
                            break;
                        case NoahNotificationType.ActionAdded:
                            ActionAddedEventHandler(e.SessionId, e.ActionId);
                            break;
                        case NoahNotificationType.ActionUpdated:
                            ActionUpdatedEventHandler(e.SessionId, e.ActionId);
                            break;
                        case NoahNotificationType.ClientUpdated:
                            this.PatientUpdatedEventHandler();
                            break;
                        case NoahNotificationType.ClientSwitched:
                            // Noah completed the switch itself, so the flag is cleared and false
                            // is passed to SwitchPatientComplete; DisconnectFromNoah passes true
                            // instead.
                            this.pendingNoahClientSwitch = false;
                            this.SwitchPatientComplete?.Invoke(this, false);
                            break;
                    }
            }
            catch (Exception ex)
            {
                this.LoggingService?.Error(ex.ToString());
                // Rethrown after logging, so the exception reaches whatever raised the module API
                // event.
                throw;
            }
        }

        private void PatientUpdatedEventHandler()
        {
            // The patient is refreshed before ClientUpdated fires, so handlers read the new data;
            // sessions and caches are not rebuilt here.
            this.currentPatient = this.moduleAPI.GetCurrentPatient().Result;
            this.ClientUpdated(this, EventArgs.Empty);
        }

        //
        //start of - ActionAddedEventHandler Method 
        //
        /// <summary>
        /// The action added event handler.
        /// </summary>
        /// <param name="sessionIndex">The session index.</param>
        /// <param name="actionIndex">The action index.</param>
        private void ActionAddedEventHandler(int sessionIndex, int actionIndex)
        {
            // Added and updated actions are handled the same way.
            ActionUpdatedEventHandler(sessionIndex, actionIndex);
        }

        private bool IsLastTimeMarkOlderThan(int lSeconds)
        {
            lock (lockObject)
            {
                // Uses local time. For example, a mark set 2.5 seconds ago gives false for 3, and
                // one set 3.1 seconds ago gives true.
                return (DateTime.Now - this.dateTimeMark).TotalSeconds > lSeconds;
            }
        }

        private void SetTimeMark()
        {
            this.dateTimeMark = DateTime.Now;
        }

        //
        //start of - ActionUpdatedEventHandler Method 
        //
        /// <summary>
        /// The action updated event handler.
        /// </summary>
        /// <param name="sessionIndex">The session index.</param>
        /// <param name="actionIndex">The action index.</param>
        private void ActionUpdatedEventHandler(int sessionIndex, int actionIndex)
        {
            IAction action = null;
            // Looks up the notified action through a fresh session list; unknown ids and
            // non-audiogram actions end the handler.
            ISession session = this.GetSessions().FirstOrDefault(s => s.Id == sessionIndex);
            
            if (session != null)
            {
                action = session.Actions.FirstOrDefault(a => a.Id == actionIndex);
            }

            if (action == null) return;

            if (action.DataType.Code != Noah4DAOHelper.AudiogramActionType()) return;

            if (this.LoggingService != null)
            {
                string reAction =
                    string.Format(CultureInfo.InvariantCulture, "Noah 4 Audiogram Added event, session index={0} action index={1}", sessionIndex, actionIndex);
                this.LoggingService.Debug(reAction);
            }

            // Only send event if the newActionTime is at least 3 seconds greater that the lastActionTime
            // NOTE: Noah raises two ActionAdded events when an instrument assignment action is added. One for
            // the audigram that was used when saving the instrument assignment, and one for the instrument 
            // assignment action itself
            if (this.IsLastTimeMarkOlderThan(3))
            {
                // Notifications within three seconds of the last forwarded one are dropped
                // entirely, including their cache update. The mark is reset before the pause.
                this.LoggingService?.Debug("New Audiogram notified");
                this.SetTimeMark();

                // After Noah notifies ActionAdded event, fetch action and add it to cache
                // Asynch operation: running in different thread
                Thread.Sleep(200);
                // Cached only if new; an update to an already cached action keeps the old object.
                if (!this.AllActions.ContainsKey(action.Id))
                {
                    this.AllActions.Add(action.Id, action);
                    if ((this.LoggingService != null) && (this.LoggingService.IsDebugEnabled))
                    {
                        string logString = "Add action to list Id= " + action.Id + " ModuleId= " + action.ModuleId +
                                           " Code= " + action.DataType.Code + " Hidden= " + action.Hidden +
                                           " Description=" + action.Description;
                        this.LoggingService.Debug(logString);
                    }
                }

                // Raised once per accepted notification, for additions and updates alike.
                this.AudiogramAdded(this, EventArgs.Empty);
            }
        }
        //
        //end of - ActionUpdatedEventHandler Method 
        //

        //
        //start of - ActionRemovedEventHandler Method 
        //
        /// <summary>
        /// The action removed event handler.
        /// </summary>
        /// <param name="sessionIndex">The session index.</param>
        /// <param name="actionIndex">The action index.</param>
        private void ActionRemovedEventHandler(int sessionIndex, int actionIndex)
        {
            // Fitting sessions are matched by SessionId.Id against the notified session index;
            // removals in unknown sessions are ignored.
            SessionMapper mapper = this.fittingSessions.FirstOrDefault(x => x.SessionId.Id == sessionIndex);
            if (mapper == null)
            {
                return;
            }

            ISideable<IAction> mainAction = mapper.MainAction;
            // Takes the side whose main action is the removed action. Only that one side is
            // cleared.
            StrictSide side = StrictSide.Sides.FirstOrDefault(x => mainAction.HasSide(x) && mainAction[x].Id == actionIndex);
            // Null when the removed action is not a main action of either side, such as a
            // referenced audiogram; nothing changes then.
            if (side == null)
            {
                return;
            }

            // Only this side's slot and its referenced actions are cleared.
            mainAction[side] = null;
            mapper.ReferencedActions[side].Clear();

            SessionId removedSessionId = mapper.SessionId;

            // When the side returned by Flip() holds no main action either, the session is
            // announced as removed and the whole list is rebuilt from the server.
            if (!mainAction.HasSide(side.Flip()))
            {
                SessionRemoved.Invoke(this, new SessionEventArgs(removedSessionId));
                BuildFittingSessions(ConnectionHandle);
            }
        }

        //
        //start of - SessionRemovedEventHandler Method 
        //
        /// <summary>
        /// The session removed event handler.
        /// </summary>
        /// <param name="id">The Noah session id.</param>
        private void SessionRemovedEventHandler(int id)
        {
            if (this.LoggingService != null)
            {
                string clog = string.Format(CultureInfo.InvariantCulture, "NOAH Session removed event, Noah session id={0}", id);
                this.LoggingService.Debug(clog);
            }

            // find session with given id
            ISession noahSession = this.GetSessions().FirstOrDefault(s => s.Id == id)
                ?? this.fittingSessions.FirstOrDefault(fs => fs.NoahSession.Id == id)?.NoahSession;

            // If the session is neither returned by the server nor cached, nothing is removed
            // from the cache.
            if (noahSession == null)
            {
                return;
            }

            // find iteratively all sessions related to the given Noah client, remove it and inform the user 
            foreach (var fittingSession in this.fittingSessions.Where(fs => fs.NoahSession.CreateDate == noahSession.CreateDate).ToList())
            {
                if (this.LoggingService != null)
                {
                    string clog = string.Format(CultureInfo.InvariantCulture, "Session removed event,  session ID ={0}", fittingSession.SessionId);
                    this.LoggingService.Debug(clog);
                }

                var sessionId = fittingSession.SessionId;
                this.fittingSessions.Remove(fittingSession);
                // One SessionRemoved event is raised per removed mapper.
                this.SessionRemoved(this, new SessionEventArgs(sessionId));
            }
        } 
        #endregion

        /// <summary>
        /// Disconnect from ModuleApi, invoke the event handler to deligate in caller to take appropriate further action
        /// </summary>
        private void DisconnectFromNoah()
        {
            if (this.moduleAPI == null)
            {
                return;
            }

            // A lost connection after an accepted switch completes the switch with true and keeps
            // the API object.
            if (this.pendingNoahClientSwitch)
            {
                this.pendingNoahClientSwitch = false;
                this.SwitchPatientComplete?.Invoke(this, true);
                return;
            }

            // Real disconnect: the handler is detached and the field cleared, so Close and Dispose
            // return early afterwards.
            this.moduleAPI.EventReceived -= this.ModuleAPIOnEventReceived;
            this.moduleAPI.Disconnect();
            this.moduleAPI = null;
        }

        /// <summary>
        /// transform the action list from int[] to List  
        /// </summary>
        /// <param name="actions">An int array</param>
        /// <returns>A list of ModuleAPI IActions</returns>
        internal List<IAction> GetActionsList(int[] actions)
        {
            var moduleAPIActions = new List<IAction>();
            if (actions == null)
            {
                // A null id array gives an empty list, so callers can pass ReferencedActions
                // unchecked.
                return moduleAPIActions;
            }

            foreach (var index in actions)
            {
                // Ids absent from AllActions, or cached as null, are skipped; the order follows
                // the id array.
                if (this.AllActions.TryGetValue(index, out IAction action))
                {  
                    if (action != null)
                    {
                        moduleAPIActions.Add(action);
                    }
                }
            }

            return moduleAPIActions;
        }

        /// <summary>
        /// Gets the session actions.
        /// </summary>
        /// <param name="session">
        /// The session.
        /// </param>
        /// <returns>
        /// The ModuleApi.IActions.
        /// </returns>
        private static IReadOnlyList<IAction> GetSessionActions(ISession session)
        {
            return session.Actions;
        }

        private IAction GetActionInSessions(short actionType, DateTime creationDate)
        {
            // Matches by code and by comparing the invariant strings of the action group and the
            // date, which have second precision (MM/dd/yyyy HH:mm:ss), so milliseconds are
            // ignored. Only the current session is searched here.
            IAction action =
                this.moduleAPI.GetCurrentSession().Result.Actions.FirstOrDefault(
                    b =>
                        b.DataType.Code.Equals(actionType) &&
                        b.ActionGroup.ToString(CultureInfo.InvariantCulture).Equals(
                            creationDate.ToString(CultureInfo.InvariantCulture)));

            // If action was not found get referred action from active fitting session
            if (action == null)
            {
                SessionMapper fittingSession =
                fittingSessions.FirstOrDefault(fs => fs.SessionId.Equals(this.activeSessionId));

                if (fittingSession != null)
                {
                    // CodeToSide gives null for codes without a side, such as client profile or
                    // remote control.
                    StrictSide side = Noah4DAOHelper.CodeToSide(actionType);

                    // No side action: Clientprofile or Remote control
                    // Use Clientprofile from main action
                    if (side == null && fittingSession.MainAction.GetAny?.ReferencedActions != null)
                    {
                        // Sideless types are looked for among GetAny's references, and sided types
                        // among that side's references; the first match wins.
                        foreach (
                            var index in fittingSession.MainAction.GetAny.ReferencedActions)
                        {
                            if (this.AllActions.TryGetValue(index, out IAction act))
                            {
                                if (act.DataType.Code == actionType)
                                {
                                    action = act;
                                    break;
                                }
                            }
                        }
                    }

                    // Selection or fitting data
                    else if (fittingSession.MainAction.HasSide(side) &&
                             fittingSession.MainAction[side].ReferencedActions != null)
                    {
                            foreach (
                                var index in fittingSession.MainAction[side].ReferencedActions)
                            {
                                if (this.AllActions.TryGetValue(index, out IAction act))
                                {
                                    if (act.DataType.Code == actionType)
                                    {
                                        action = act;
                                        break;
                                    }
                                }
                            }
                    }
                }
            }

            return action;
        }

        private bool IsGalmeriaModuleId(int moduleId)
        {
            // For example, 0x00120007 shifted right by 16 gives 0x0012, which must equal
            // manufacturerId.
            return moduleId >> 16 == this.manufacturerId;
        }

        private bool IsValidModuleId(int moduleId)
        {
            if (!this.IsGalmeriaModuleId(moduleId))
            {
                return false;
            }

            // The lower 16 bits (0x00120007 gives 7) must be among the supported sub-module ids.
            var alternativeModuleId = moduleId & 0xFFFF;

            return OasDataProviderUtility.GetSupportedSubModuleIds().Contains(alternativeModuleId);
        }

        private IAction LatestFittingAction()
        {
            IReadOnlyList<ISession> sessions = this.GetSessions();

            // GetSessions() returns null when no patient is set. ALSO see InitModule()
            if (sessions == null)
            {
                return null;
            }
            
            try
            {
                // Fitting actions of both sides from valid modules, across all sessions.
                var actionList = sessions.SelectMany(session => session.Actions.Cast<IAction>(),
                    (session, act) => new { session, act })
                    .Where(a => this.IsValidModuleId(a.act.ModuleId) &&
                    (a.act.DataType.Code == Noah4DAOHelper.FittingActionType(StrictSide.Left)
                    || a.act.DataType.Code == Noah4DAOHelper.FittingActionType(StrictSide.Right)))
                    .Select(a => a.act).ToList();

                if (actionList.Any())
                {
                    // The latest CreateDate wins; on ties, the first in session and action order
                    // wins.
                    DateTime latestDate = actionList.Max(a => a.CreateDate);
                    return actionList.FirstOrDefault(a => a.CreateDate == latestDate);
                }
            }
            catch (Exception ex)
            {
                this.LoggingService?.Error(string.Format(CultureInfo.InvariantCulture, EXCEPTION_FORMAT_STRING, ex));
                // Rethrown after logging, so InitModule reports ConnectionFailed or a token-based
                // status.
                throw;
            }

            return null;
        }

        private IAction GetAudiogramAction(AudiogramData audiogramData)
        {
            if (audiogramData == null)
            {
                return null;
            }

            // Matches by action id among audiogram actions; null when the data's id belongs to no
            // such action.
            return this.GetSessions().SelectMany(s => s.Actions.Where(action => action.DataType.Code == Noah4DAOHelper.AudiogramActionType()))
                .FirstOrDefault(a => a.Id == audiogramData.Id);
        }

        private IAction GetAudiogramAction(ISessionId sessionId)
        {

            IAction audiogramAction = null;
            SessionMapper fittingSession = fittingSessions.FirstOrDefault(fs => Equals(fs.SessionId, sessionId));

            if (fittingSession != null)
            {
                // Sides are tried in StrictSide.Sides order; the first side whose selection
                // references an audiogram decides.
                foreach (var side in StrictSide.Sides)
                {
                    if (fittingSession.MainAction.HasSide(side))
                    {
                        IAction selectionAction = this.GetSelectionAction(fittingSession, side);
                        if (selectionAction != null)
                        {
                            audiogramAction =
                                GetActionsList(selectionAction.ReferencedActions).Where(
                                    action => action.DataType.Code == Noah4DAOHelper.AudiogramActionType())
                                    .FirstOrDefault();

                            if (audiogramAction != null)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            return audiogramAction;
        }

        private IAction[] GetAudiogramActions()
        {
            var audiogramActionsType = Noah4DAOHelper.AudiogramActionType();
            return this.GetSessions().SelectMany(s => s.Actions.Where(action => action.DataType.Code == audiogramActionsType)).ToArray();
        }

        private bool AudiogramActionIsReferencedFromFittingSession(IAction action)
        {
            foreach (var fittingSession in this.fittingSessions)
            {
                var foundAudiogramAction = this.GetAudiogramAction(fittingSession.SessionId);

                // Compared with Equals, and a session without an audiogram never matches.
                // GetAudiogramAction runs once per session, so the cost grows with the session
                // count.
                if (foundAudiogramAction?.Equals(action) ?? false)
                {
                    return true;
                }
            }

            return false;
        }

        //
        //start of - GetClientProfileAction Method 
        //
        /// <summary>
        /// gets the client profile action.
        /// </summary>
        /// <param name="fittingSession">
        /// The fitting session.
        /// </param>
        /// <returns>
        /// The client profile action.
        /// </returns>
        private IAction GetClientProfileAction(SessionMapper fittingSession)
        {
            // GetAny's main action is returned as is when it is itself a valid client profile.
            IAction clientProfileAction = fittingSession.MainAction.GetAny;

            IAction action = null;
            if (clientProfileAction != null)
            {
                if ((clientProfileAction.DataType.Code == Noah4DAOHelper.ClientProfileActionType()) && this.IsValidModuleId(clientProfileAction.ModuleId))
                {
                    return clientProfileAction;
                }
                else
                {
                    // Otherwise the first valid client profile among its referenced actions is
                    // taken.
                    action = GetActionsList(clientProfileAction.ReferencedActions).FirstOrDefault(
                        a => this.IsValidModuleId(a.ModuleId) && a.DataType.Code == Noah4DAOHelper.ClientProfileActionType());
                }
            }

            // Last resort: the newest valid client profile in the Noah session by CreateDate, even
            // if nothing references it.
            return action ?? (fittingSession.NoahSession.Actions.OrderBy(a => a.CreateDate)
                .LastOrDefault(a => this.IsValidModuleId(a.ModuleId) &&
                                    a.DataType.Code == Noah4DAOHelper.ClientProfileActionType()));
        }

        private List<IAction> GetFastViewActions(SessionMapper fittingSession)
        {
            IAction mainSessionAction = fittingSession.MainAction.GetAny;

            if (mainSessionAction != null)
            {
                // Returns the main action alone when it is from a valid module and has a FastView;
                // otherwise all valid referenced actions, which GetFastView tries in order. Null
                // when the session has no main action.
                if (IsValidModuleId(mainSessionAction.ModuleId) && mainSessionAction.GetFastView().Result != null)
                    return new List<IAction>() { mainSessionAction };
                else return GetActionsList(mainSessionAction.ReferencedActions).Where(action => this.IsValidModuleId(action.ModuleId)).ToList();
            }

            return null;
        }

        //
        //end of - GetClientProfileAction Method 
        //

        //
        //start of - CreateDataItem Method 
        //
        /// <summary>
        /// creates the data item.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="dataItemId">The data id item.</param>
        /// <param name="connectionHandle">The connection handle.</param>
        /// <returns></returns>
        private DataProviderItem CreateDataItem(IAction action, DataItemId dataItemId, ConnectionHandle connectionHandle)
        {
            // The id is content-based: two items with identical decompressed data share an id.
            string data = Noah4DAOHelper.Decompress(action);
            return new DataProviderItem
            {
                Data = data,
                Id = this.GetDataItemId(data),
                CreationDate = action.CreateDate,
                Description = action.Description,
                DataFormatVersion = action.DataType.FormatExt,
                DataId = dataItemId,
                ConnectionHandle = connectionHandle
            };
        }

        /// <summary>
        /// creates the data item.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="dataItemId">The data id item.</param>
        /// <param name="connectionHandle">The connection handle.</param>
        /// <param name="id">A specific id for the item</param>
        /// <returns></returns>
        private static DataProviderItem CreateDataItem(IAction action, DataItemId dataItemId, ConnectionHandle connectionHandle, int id)
        {
            // The caller supplies the id, used for list items numbered by position.
            string data = Noah4DAOHelper.Decompress(action);
            return new DataProviderItem
            {
                Data = data,
                Id = id,
                CreationDate = action.CreateDate,
                Description = action.Description,
                DataFormatVersion = action.DataType.FormatExt,
                DataId = dataItemId,
                ConnectionHandle = connectionHandle
            };
        }

        //
        //end of - CreateDataItem Method 
        //
        private int GetDataItemId(string data)
        {
            // Empty or null data gets -1 and is not stored.
            if (string.IsNullOrEmpty(data))
            {
                return -1;
            }

            int id;
            if (this.dataIds.ContainsKey(data))
            {
                id = this.dataIds[data];
            }
            else
            {
                // The next id is count plus one. For example, the first distinct string gets 1 and
                // the second gets 2, while a repeat of the first gets 1 again.
                id = this.dataIds.Count + 1;
                this.dataIds.Add(data, id);
            }

            return id;
        }

        private void NoahLog()
        {
            if (this.LoggingService == null)
            {
                return;
            }

            // Skips the whole dump unless debug logging is on.
            if (!this.LoggingService.IsDebugEnabled)
            {
                return;
            }

            try
            {
                string noahLog;
                int index;

                // Log information regarding the initial connection data
                if (this.initialAction != null)
                {
                    noahLog = string.Format(CultureInfo.InvariantCulture, "** Initial action: {0} , {1}, id={2}, actionGroup={3} ", this.initialAction.CreateDate, this.initialAction.Description, this.initialAction.Id, this.initialAction.ActionGroup);
                    this.LoggingService.Debug(noahLog);
                    if (this.initialAction.ReferencedActions != null && this.initialAction.ReferencedActions.Length > 0)
                    {
                        noahLog = string.Format(CultureInfo.InvariantCulture, "** ReferencedActions count action: {0} ", this.initialAction.ReferencedActions.Length);
                        this.LoggingService.Debug(noahLog);
                        index = 1;
                        foreach (var referencedAction in GetActionsList(this.initialAction.ReferencedActions))
                        {
                            noahLog = string.Format(CultureInfo.InvariantCulture, "**** Referenced action {0}: {1} , {2}, [{3}] , {4}", index++, referencedAction.CreateDate, referencedAction.Description, referencedAction.Id, referencedAction.ActionGroup);
                            this.LoggingService.Debug(noahLog);
                        }
                    }

                    // Checks the returned task for null, then blocks on its result.
                    if (this.initialAction.GetArchivedActions() != null)
                    {
                        index = 1;
                        foreach (var parentActions in this.initialAction.GetArchivedActions().Result)
                        {
                            noahLog = string.Format(CultureInfo.InvariantCulture, "**** Parent actions {0}: {1} , {2}, [{3}] , {4}", index++, parentActions.CreateDate, parentActions.Description, parentActions.Id, parentActions.ActionGroup);
                            this.LoggingService.Debug(noahLog);
                        }
                    }
                }

                // Log Info about current session date
                ISession session = this.moduleAPI.GetCurrentSession().Result;
                // Current session as the module API reports it, logged separately from the full
                // session list below.
                if (session != null)
                {
                    noahLog = string.Format(CultureInfo.InvariantCulture, "** Current session date: {0}", session.CreateDate);
                    this.LoggingService.Debug(noahLog);
                }

                // Log information regarding the current session
                IReadOnlyList<ISession> sessions = this.GetSessions();

                if (sessions == null)
                {
                    return;
                }

                noahLog = string.Format(CultureInfo.InvariantCulture, "** Number of Sessions : {0}", sessions.Count);
                this.LoggingService.Debug(noahLog);
                index = 1;

                foreach (ISession s in sessions)
                {
                    noahLog = string.Format(CultureInfo.InvariantCulture, "**** Session {0}: {1}, [{2}]", index++, s.CreateDate, s.Id);
                    this.LoggingService.Debug(noahLog);

                    noahLog = string.Format(CultureInfo.InvariantCulture, "**** Number of actions in session: {0}", GetSessionActions(s).Count);
                    this.LoggingService.Debug(noahLog);

                    // Print current session information with an extra index
                    if (GetSessionActions(s).Count > 0)
                    {
                        var consecutiveIndex = 1;

                        foreach (IAction action in GetSessionActions(s))
                        {
                            noahLog = string.Format(CultureInfo.InvariantCulture, "****** Current session action {0}: {1} , {2} , [{3}] , {4}", consecutiveIndex++, action.CreateDate, action.Description, action.Id, action.ActionGroup);
                            this.LoggingService.Debug(noahLog);
                         }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors go only to the debug log, since this runs unobserved on the thread pool.
                this.LoggingService.Debug(string.Format(CultureInfo.InvariantCulture, EXCEPTION_FORMAT_STRING, ex));
            }
        }

        private IAction GetSelectionAction(SessionMapper fittingSession, StrictSide side)
        {
            IAction action = null;

            // The indexer is used without HasSide; every caller checks the side beforehand.
            IAction mainAction = fittingSession.MainAction[side];

            if (!this.IsValidModuleId(mainAction.ModuleId))
            {
                return null;
            }

            // For a fitting action, the result is its first valid referenced selection of the same
            // side; for a selection action, the action itself; any other type gives null.
            if (mainAction.DataType.Code == Noah4DAOHelper.FittingActionType(side))
            {
                action = GetActionsList(mainAction.ReferencedActions).Where(
                    a =>
                        this.IsValidModuleId(a.ModuleId) &&
                        a.DataType.Code == Noah4DAOHelper.SelectionActionType(side))
                    .FirstOrDefault();
            }
            else if (mainAction.DataType.Code == Noah4DAOHelper.SelectionActionType(side))
            {
                action = mainAction;
            }

            return action;
        }

        [RQM(29691, "https://tracker.example/ccm/web/projects/Defects#action=com.ibm.team.workitem.viewWorkItem&id=29691")]
        private bool ShouldIgnoreDataInUnsupportedFormat(IAction action)
        {
            // Data in format 501 is not supported by the Noah 4 module api and can lead to exceptions being thrown
            if (action.DataType.Format == 501)
            {
                // GetLatestFilteredRemData skips REM actions in format 501 before asking for
                // conversion.
                return true;
            }

            return false;
        }

        public void Dispose()
        {
            if (this.moduleAPI != null)
            {
#pragma warning disable CA1063 // Implement IDisposable Correctly
                // The field is cleared after disposing, so a second Dispose or a later Close does
                // nothing.
                this.moduleAPI.Dispose();
#pragma warning restore CA1063 // Implement IDisposable Correctly
                this.moduleAPI = null;
            }
        }

        /// <summary>
        /// Is the Noah fastview feature available?
        /// </summary>
        /// <returns>True/False to indicate whether fastview is available.</returns>
        public bool IsFastViewAvailable()
        {
            // Examine the version of Noah and determine whether the installed version supports FV (>=4.7)
            return this.IsNoahVersionHighEnough(4, 7);
        }

        public bool IsServerMachineNameAvailable()
        {
            // Examine the version of Noah and determine whether the installed version supports the new
            // API function to get the name (>= 4.8)
            return this.IsNoahVersionHighEnough(4, 8);
        }

        private bool IsNoahVersionHighEnough(int minMajorVersion, int minMinorVersion)
        {
            var availableResult = false;
            var minMajor = minMajorVersion;
            var minMinor = minMinorVersion;

            INoahVersion availableResultNoahVersion = this.NoahProperties.ServerVersion;
            // For example, server 5.0 passes a 4.7 check on the major part, 4.6 fails, and 4.10
            // passes a 4.8 check because the parts compare as integers.
            if ((availableResultNoahVersion != null) &&
                ((availableResultNoahVersion.FileMajorPart > minMajor) ||
                    ((availableResultNoahVersion.FileMajorPart == minMajor) &&
                        (availableResultNoahVersion.FileMinorPart >= minMinor))))
            {
                availableResult = true;
            }

            return availableResult;
        }

        private int MaxFastViewSizeInternal()
        {
            // A server that reports no limit gives int.MaxValue.
            int availableResult = this.NoahProperties.MaxFastViewBlobSize ?? int.MaxValue;

            return availableResult;
        }
        /// <summary>
        /// Gets the maximum size (in bytes) that the fast view data can be
        /// </summary>
        public int MaxFastViewSize
        {
            get
            {
                // 0 when the server is older than 4.7; AssignFastData is only reached on newer
                // servers.
                return !this.IsFastViewAvailable() ? 0 : this.MaxFastViewSizeInternal();
            }
        }

        public bool IsMobileAliasNamesAvailable()
        {
            // Requires server version 4.10 or later, by the same integer comparison.
            return IsNoahVersionHighEnough(4, 10);
        }

        public void ResetSelection(StrictSide side, DateTime updateTime)
        {
            // Saves a selection action with no public or private data and private format 0, so the
            // side reads as having no instrument; the date is updateTime.
            var newAction = this.CreateNewAction(
                Noah4DAOHelper.SelectionActionType(side),
                "No hearing instrument selected",
                updateTime,
                null,
                100, // No format for now 
                null,
                0,
                null,
                false);
            var actionId = this.moduleAPI.SaveAction(newAction).Result;
            AllActions.Add(actionId, GetActionById(actionId));
        }

        public bool IsLastSelectionFromDifferentModule()
        {
            IReadOnlyList<ISession> sessions = this.GetSessions();

            try
            {
                // Walks sessions from last to first. Within a session, the last selection action
                // of either side decides, and the result is whether its module id differs from
                // this module's exact id.
                for (var i = sessions.Count - 1; i >= 0; i--)
                {
                    IAction lastSelection = sessions[i].Actions.Where(a => StrictSide.Sides.Any(s => a.DataType.Code == Noah4DAOHelper.SelectionActionType(s))).LastOrDefault();
                    if (lastSelection != null)
                    {
                        return ModuleId != lastSelection.ModuleId;
                    }
                }
            }
            catch (NullReferenceException)
            {
                // no selection found
            }

            // False when no session holds a selection, or when no patient is set and the lookup
            // hits a NullReferenceException.
            return false;
        }

        /// <summary>
        /// The Noah host reached through the module API offers no print handler, so there is
        /// nothing to initialize for the module.
        /// </summary>
        public void InitPrintHandlerForModule(int moduleId)
        {
            // Only logs; nothing else happens for the module.
            this.LoggingService.Debug(string.Format(CultureInfo.InvariantCulture, "No print handler offered by the Noah host for module {0}", moduleId));
        }

        /// <summary>
        /// The Noah host reached through the module API offers no module server interface.
        /// </summary>
        public object RetrieveModuleServerInterface()
        {
            // Always null; the module API offers no such interface.
            return null;
        }
    }
}
