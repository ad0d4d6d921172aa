/*
 * Runs the save-before-leaving flow for a fitting session and saves the session with a localized
 * summary. StartMonitoringConnectionLost creates a DisconnectGuard. The CheckForSave commands then
 * read the session summary and either report ChangesDetected or disconnect through that guard.
 * When a save-settings dialog's view model is configured, it takes over the guard, and its close
 * callback sets the final status. SaveFittingSession builds per-side instrument, acoustic and
 * program information for the session manager, and its command stays disabled until a
 * SessionSavedEvent arrives. Each write to SaveSettingsProcessStatus refreshes three UI
 * conditions, so the UI can branch on Nothing, ChangesDetected or Cancelled.
 */
namespace Galmeria.Phoenix.GenieViews.SaveSettings
{
    using Galmeria.Phoenix.GenieViews;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
    using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
    using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
    using Galmeria.Phoenix.BusinessLogic.Office;
    using Galmeria.Phoenix.BusinessLogic.ProgramManager;
    using Galmeria.Phoenix.BusinessLogic.SessionManager;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Core;
    using Galmeria.Phoenix.CommonUI.Reports;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.CommonUI.Support.FileFormat;
    using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
    using Galmeria.Phoenix.Configuration.FeatureToggles;
    using AcousticOption = Galmeria.Phoenix.BusinessLogic.AcousticsManager.AcousticOption; // 191's, as the acoustics manager hands them out
    using AcousticType = Galmeria.Phoenix.BusinessLogic.AcousticsManager.AcousticType; // 191's, as the acoustics manager hands them out
    using Level = Galmeria.Phoenix.ApplicationService.LoggingService.Level; // the log level (202 holds a Level of its own)
    using Regions = Galmeria.Phoenix.CommonUI.RegionNames; // the shell's region names (no part holds a Regions class)

    /// <summary>
    /// Abstract so that each subclass supplies GetLocalizedInstrumentName. Everything else, from
    /// command registration to building the save summary, is shared here.
    /// </summary>
    public abstract class SaveSettingsModule : MenuAndToolBarCommandModule
    {
        /// <summary>
        /// The services are held as Lazy&lt;T&gt;, so none is resolved until its Value is first
        /// read. Building the module does not create them.
        /// </summary>
        private readonly Lazy<IOfficeLoggingDataManager> officeLoggingDataManager;
        private readonly Lazy<IOfficeClientManager> officeClientManager;
        private readonly Lazy<IUsageLogger> usageLogger;
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<IAcousticsManager> acousticsManager;
        private readonly Lazy<IUiResourceManager> uiResourceManager;
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;
        private readonly Lazy<IPhoenixStringResolver> stringResolver;
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;
        private readonly Lazy<IDisplayDateTimeProvider> displayDateTimeProvider;
        private readonly Lazy<IPerformanceEventLogging> performanceEventLogging;
        /// <summary>
        /// Unlike the other dependencies, this one is created eagerly in the constructor by the
        /// factory, not wrapped in Lazy.
        /// </summary>
        private readonly IPdfFileLogic pdfFileLogic;

        /// <summary>
        /// Kept in a field so that OnSessionSaved can raise CanExecuteChanged on the same command
        /// instance that Initialize registered.
        /// </summary>
        private PhoenixCommand saveFittingSessionCommand;
        /// <summary>
        /// Gates the SaveFittingSession command. It goes NotStarted, then InProgress when the save
        /// starts, then Completed when SessionSavedEvent is handled. Only InProgress disables the
        /// command.
        /// </summary>
        private OperationStatus saveFittingSessionStatus = OperationStatus.NotStarted;

        private readonly Lazy<ISessionManager> sessionManager;
        private readonly Lazy<IViewController> viewController;
        private readonly Lazy<IConnectManager> connectManager;
        private readonly Lazy<IOfficeIntegrationModule> officeIntegrationModule;
        private readonly Lazy<IEventAggregator> eventAggregator;
        /// <summary>
        /// Created by StartMonitoringConnectionLost. It is set back to null when handed to a dialog
        /// view model, after a disconnect callback, or on a detected connection loss. CheckForSave
        /// calls it when a client is open, so monitoring must have started before a check runs.
        /// </summary>
        private DisconnectGuard disconnectGuard;

        /// <summary>
        /// One registered condition per status the UI reacts to. Unknown and Completed have no
        /// condition of their own.
        /// </summary>
        private UICondition noChangesStatusCondition;
        private UICondition changesDetectedStatusCondition;
        private UICondition cancelledStatusCondition;

        /// <summary>
        /// Backing field only. Writes go through the SaveSettingsProcessStatus property so that the
        /// conditions get refreshed.
        /// </summary>
        private SaveSettingsProcessStatus saveSettingsProcessStatus;

        private const string LoggerName = "Galmeria.Phoenix.GenieViews.SaveSettings.SaveSettingsModule";

        /// <summary>
        /// Only stores the dependencies and builds the PDF logic and name helper. No service is
        /// touched here, because the Lazy values are not read.
        /// </summary>
        protected SaveSettingsModule(Lazy<IOfficeLoggingDataManager> officeLoggingDataManager, Lazy<IOfficeClientManager> officeClientManager, Lazy<IUsageLogger> usageLogger, Lazy<IProgramManager> programManager, Lazy<ITrimmerManager> trimmerManager, Lazy<IAcousticsManager> acousticsManager, Lazy<IUiResourceManager> uiResourceManager, Lazy<ITinnitusSupport> tinnitusSupport, Lazy<IViewController> viewController, Lazy<ISessionManager> sessionManager, Lazy<IMenuAndToolBarCommandManager> commandManager, Lazy<IConnectManager> connectManager, Lazy<IFittingSupport> fittingSupport, Lazy<IOfficeIntegrationModule> officeIntegrationModule, Lazy<ISelectionSupport> selectionSupport, Lazy<IPhoenixStringResolver> phoenixStringResolver, Lazy<IProgramInfoProvider> programInfoProvider, Lazy<IDisplayDateTimeProvider> displayDateTimeProvider, Lazy<IPerformanceEventLogging> performanceEventLogging, IModuleSupport moduleSupport, PdfFileLogic.Factory pdfFileLogicFactory, ILogging? logging = null)
            : base(viewController, commandManager, fittingSupport, selectionSupport, moduleSupport, logging)
        {
            this.officeLoggingDataManager = officeLoggingDataManager;
            this.officeClientManager = officeClientManager;
            this.usageLogger = usageLogger;
            this.programManager = programManager;
            this.trimmerManager = trimmerManager;
            this.acousticsManager = acousticsManager;
            this.uiResourceManager = uiResourceManager;
            this.officeIntegrationModule = officeIntegrationModule;
            this.connectManager = connectManager;
            this.tinnitusSupport = tinnitusSupport;
            this.sessionManager = sessionManager;
            this.viewController = viewController;
            // The factory gets a configuration resource key and null. The resulting logic later
            // produces the fast-view PDF in LoadFastViewData.
            this.pdfFileLogic = pdfFileLogicFactory("String.PrintFunctionsConfiguration", null);
            this.stringResolver = phoenixStringResolver;
            // The event aggregator comes from the module support, not from a constructor argument.
            // It is passed on to each DisconnectGuard this module creates.
            this.eventAggregator = moduleSupport.EventAggregator;
            this.programInfoProvider = programInfoProvider;
            this.displayDateTimeProvider = displayDateTimeProvider;
            this.performanceEventLogging = performanceEventLogging;

            // Built from the string resolver. It supplies the localized family, style and
            // fitting-level parts of the instrument name for the save summary.
            this.InstrumentNameHelper = new InstrumentNameHelper(this.stringResolver);
        }

        protected InstrumentNameHelper InstrumentNameHelper { get; }

        /// <summary>Gets the localized instrument name.</summary>
        /// <param name="instrument">The model.</param>
        /// <returns>The result value.</returns>
        protected abstract string GetLocalizedInstrumentName(InstrumentKey instrument);

        #region ExecuteSaveFittingSession

        /// <summary>
        /// Bound to the SaveFittingSession command, so it runs as an async void handler. The status
        /// is marked InProgress first. When the session is not yet saved, activity entries are
        /// logged, and then the session data and localized summary are saved. In standalone mode
        /// the comment is also appended to the client record. The status is not reset here;
        /// OnSessionSaved does that.
        /// </summary>
        private async void ExecuteSaveFittingSession(object? sessionComment)
        {
            using (this.performanceEventLogging.Value.CreateEventLogger("ExecuteSaveFittingSessionStart", "ExecuteSaveFittingSessionEnd"))
            {
                this.saveFittingSessionStatus = OperationStatus.InProgress;
                // The command payload is the comment. A payload that is not a string becomes null
                // and is treated the same as no comment.
                string? comment = sessionComment as string;
                LocalizedFittingInformation localizedFittingInformation = this.GetLocalizedFittingInformation(comment);
                var clientId = this.FittingSupport.Value.ClientId;
                var sessionSummary = this.sessionManager.Value.GetSessionSummary(this.FittingSupport.Value.SessionId);
                // Activity entries are written only for a session not saved before, one per kind
                // of data present. For example, a session with both selection and fitting data
                // gets a LastSelection and a LastSettings entry.
                if (!sessionSummary.IsSaved)
                {
                    if (sessionSummary.HasSelectionData)
                        this.officeLoggingDataManager.Value.AddHipaaActivityLog(clientId, OfficeHipaaActivityType.LastSelection);
                    if (sessionSummary.HasFittingData)
                        this.officeLoggingDataManager.Value.AddHipaaActivityLog(clientId, OfficeHipaaActivityType.LastSettings);
                }
                // With no client open, clientId?.ToString() passes null as the client identifier.
                await this.sessionManager.Value.SaveSessionDataAsync(this.FittingSupport.Value.SessionId, clientId?.ToString(), localizedFittingInformation);

                // The IsStandalone condition is evaluated for this session with false as the
                // default. So the client comment is updated only when the condition resolves to
                // true.
                if (this.EvaluateCondition("IsStandalone", this.FittingSupport.Value.SessionId, false)) {
                    this.AddSessionComment(comment);
                }
            }
        }

        /// <summary>
        /// NotStarted and Completed both allow execution. Only a save in progress blocks a second
        /// one.
        /// </summary>
        private bool CanExecuteSaveFittingSession(object? sessionComment)
        {
            return this.saveFittingSessionStatus != OperationStatus.InProgress;
        }

        /// <summary>
        /// Collects three parts: common entries, a flat list per side, and one array per program
        /// slot per side. A side with no instrument keeps empty lists, so its Information and
        /// ProgramInformation arrays come out empty rather than null.
        /// </summary>
        private LocalizedFittingInformation GetLocalizedFittingInformation(string? sessionComment)
        {
            // Common information
            List<LocalizedInformation> commonInformation = new ();

            // Per side information
            Sideable<List<LocalizedInformation>> information = new Sideable<List<LocalizedInformation>> { Left = new List<LocalizedInformation>(), Right = new List<LocalizedInformation>() };
            // Each list element is a four-entry array for one program slot: mode, program type,
            // steering rationale, and OpenSound transition.
            Sideable<List<LocalizedInformation[]>> programInformation = new Sideable<List<LocalizedInformation[]>> { Left = new List<LocalizedInformation[]>(), Right = new List<LocalizedInformation[]>() };

            ObservableSideable<InstrumentKey?> instruments = this.SelectionSupport.Value.Instruments;
            string sessionId = this.FittingSupport.Value.SessionId;
            Sideable<InstrumentPrograms> currentConfiguration = this.programManager.Value.GetCurrentConfiguration(sessionId);
            // Materialized once so that the Contains check inside the program loop does not
            // re-enumerate the query for every slot.
            ProgramSlot[] activeTinnitusProgramSlots = this.tinnitusSupport.Value.GetActiveTinnitusProgramSlots(sessionId).ToArray();

            // The loop walks the strict sides of the information container. Each side's instrument
            // comes from the selection, matched to the side.
            foreach (var side in information.StrictSides())
            {
                var instrument = side == StrictSide.Left ? instruments.Left : instruments.Right;

                // Information to session summary for each instrument
                if (instrument != null)
                {
                    string localizedInstrumentName = this.GetLocalizedInstrumentName(instrument);
                    // Follow-up and initial fittings use different format keys per side. The side
                    // itself is formatting argument 0.
                    string nameDescriptionKey = this.SelectionSupport.Value.IsFollowUpFitting.Value(side) ? "String.SaveSession.FollowUpFitting.Format(Side)" : "String.SaveSession.InitialFitting.Format(Side)";
                    string versionInfoValue = string.Format(CultureInfo.CurrentCulture, this.stringResolver.Value.GetString(nameDescriptionKey), side);

                    // With a non-blank comment, the formatted fitting line is wrapped. The earlier
                    // text becomes argument 0 of the comment format and the comment becomes
                    // argument 1, so the version entry carries both.
                    if (!string.IsNullOrWhiteSpace(sessionComment))
                    {
                        nameDescriptionKey = "String.SaveSession.SessionComment.Format(SessionInfo.Comment)";
                        versionInfoValue = string.Format(CultureInfo.CurrentCulture, this.stringResolver.Value.GetString(nameDescriptionKey), versionInfoValue, sessionComment);
                    }

                    // Exactly one VersionInfo entry per present side, with or without a comment.
                    information.Value(side).Add(new LocalizedInformation { InformationType = LocalizedInformationType.VersionInfo, Information = versionInfoValue });

                    string namePatternValue = "String.SaveSession.SelectionInformation.Format(Name.Side)";
                    // The selection line takes the localized instrument name as argument 0 and the
                    // side as argument 1.
                    string selectionInfoValue = string.Format(CultureInfo.CurrentCulture, this.stringResolver.Value.GetString(namePatternValue), localizedInstrumentName, side);
                    information.Value(side).Add(new LocalizedInformation { InformationType = LocalizedInformationType.SelectionInformation, Information = selectionInfoValue });

                    // Other information
                    information.Value(side).Add(new LocalizedInformation { InformationType = LocalizedInformationType.ProductName, Information = localizedInstrumentName });
                    // These three entries split the instrument name into family, style and fitting
                    // level through the helper.
                    information.Value(side).Add(new LocalizedInformation { InformationType = LocalizedInformationType.InstrumentFamily, Information = this.InstrumentNameHelper.GetNamePartValue(instrument, InstrumentNameHelper.NamePart.Family) });
                    information.Value(side).Add(new LocalizedInformation { InformationType = LocalizedInformationType.InstrumentStyle, Information = this.InstrumentNameHelper.GetNamePartValue(instrument, InstrumentNameHelper.NamePart.Style) });
                    information.Value(side).Add(new LocalizedInformation { InformationType = LocalizedInformationType.InstrumentFamilyLevel, Information = this.InstrumentNameHelper.GetNamePartValue(instrument, InstrumentNameHelper.NamePart.FittingLevel) });

                    // Acoustics
                    AcousticOption[] acousticsOptions = this.acousticsManager.Value.GetTaggedAcousticOptions(sessionId, side, AcousticOptionTag.SaveSession);

                    // Maps each acoustic type to the information slot it fills. An entry is added
                    // only when the tagged options contain that type. For example, options holding
                    // only a Receiver give just an InstrumentBTEReceiver entry.
                    var pairs = new[]
                    {
                              Tuple.Create(AcousticType.Program1Receiver, LocalizedInformationType.InstrumentReciever0)
                            , Tuple.Create(AcousticType.Program2Receiver, LocalizedInformationType.InstrumentReciever1)
                            , Tuple.Create(AcousticType.Receiver, LocalizedInformationType.InstrumentBTEReceiver)
                        };

                    foreach (var parms in pairs)
                    {
                        // If several options share a type, only the first one is used.
                        var acousticsOption = acousticsOptions.FirstOrDefault(option => option.AcousticType == parms.Item1);
                        if (acousticsOption != null)
                        {
                            // The display text is looked up under the option value prefixed with
                            // "String.".
                            string informationValue = this.stringResolver.Value.GetString("String." + acousticsOption.Value);
                            information.Value(side).Add(new LocalizedInformation { InformationType = parms.Item2, Information = informationValue });
                        }
                    }

                    // OpenSound Transition
                    Trimmer[] trimmers = this.GetTrimmers(sessionId);

                    // Programs information for each instrument
                    InstrumentPrograms instrumentConfiguration = currentConfiguration.Value(side);
                    // The trimmer list does not depend on the side; it is queried once per side
                    // that has an instrument. Programs are walked by index, and the index also
                    // picks the matching transition trimmer.
                    for (int i = 0; i < instrumentConfiguration.Programs.Length; i++)
                    {
                        var configuration = instrumentConfiguration.Programs[i];

                        // The zero-based index becomes a program slot. That same slot is checked
                        // against the active tinnitus slots and displayed as the program mode.
                        var programSlot = ProgramManagerHelper.ToProgramSlot(i);
                        // A tinnitus slot changes the program display string through the last
                        // argument of GetProgramDisplayString.
                        bool isTinnitusProgram = activeTinnitusProgramSlots.Contains(programSlot);
                        var slotInformation = new LocalizedInformation[]
                        {
                            new LocalizedInformation { InformationType = LocalizedInformationType.ProgramMode, Information = this.programInfoProvider.Value.GetProgramSlotDisplayString(programSlot) },
                            new LocalizedInformation { InformationType = LocalizedInformationType.ProgramType, Information = this.programInfoProvider.Value.GetProgramDisplayString(configuration.ProgramValue, null, isTinnitusProgram) },
                            new LocalizedInformation { InformationType = LocalizedInformationType.SteeringMode, Information = this.programInfoProvider.Value.GetRationaleDisplayString(configuration.RationaleValue) },
                            new LocalizedInformation { InformationType = LocalizedInformationType.OpenSoundTransition, Information = this.GetOpenSoundTransitionValue(trimmers, i) }
                        };
                        // Arrays are appended in program order, so position i in
                        // ProgramInformation corresponds to program index i.
                        programInformation.Value(side).Add(slotInformation);
                    }
                }
            }

            // FittingService
            commonInformation.Add(new LocalizedInformation { InformationType = LocalizedInformationType.FittingService, Information = this.stringResolver.Value.GetString("String.SaveSession.ClientProfile") });

            // Locale
            commonInformation.Add(new LocalizedInformation { InformationType = LocalizedInformationType.LocalizationSetting, Information = this.uiResourceManager.Value.CurrentLocale.Id });

            // The lists are frozen into arrays for the result. FastView is loaded last and may be
            // null when the connection cannot take it or the PDF is too large.
            return new LocalizedFittingInformation { CommonInformation = commonInformation.ToArray(), Information = new Sideable<LocalizedInformation[]> { Left = information.Left.ToArray(), Right = information.Right.ToArray() },
                ProgramInformation = new Sideable<LocalizedInformation[][]> { Left = programInformation.Left.ToArray(), Right = programInformation.Right.ToArray() },
                FastView = LoadFastViewData()
            };
        }

        /// <summary>
        /// Returns null in two cases. The first is when the session manager says this connection
        /// cannot process fast-view data. The second is when the generated PDF exceeds the
        /// connection's maximum size. Otherwise it wraps the PDF bytes as Pdf-format fast-view
        /// data.
        /// </summary>
        private SessionFastViewData? LoadFastViewData()
        {
            // The connection is identified to the session manager by its string form, both here
            // and for the size limit.
            if (!this.sessionManager.Value.CanProcessFastView(this.FittingSupport.Value.Connection.ToString()))
                return null;

            using (this.performanceEventLogging.Value.CreateEventLogger("CreateFastViewDataStart", "CreateFastViewDataEnd"))
            {
                // The fast-view report is generated before its size is known, so the limit can
                // only be checked after generation.
                var pdfData = this.pdfFileLogic.GetPdfData(new ReportRequest { ReportId = PrintoutId.FastDataViewReport.ToString() });

                var maxFastViewSize = this.sessionManager.Value.MaxFastViewSize(this.FittingSupport.Value.Connection.ToString());
                // A missing maximum means no limit. A PDF exactly at the maximum is kept; for
                // example, with a maximum of 50000, a 50000-byte PDF passes and a 50001-byte one
                // is dropped.
                if (maxFastViewSize.HasValue && maxFastViewSize.Value < pdfData.Length)
                    return null;

                return new SessionFastViewData(pdfData, SessionFastViewFormat.Pdf);
            }
        }

        /// <summary>
        /// Appends a dated line to the client's stored comment and saves the client. Blank or
        /// whitespace-only comments change nothing and never load the client.
        /// </summary>
        private void AddSessionComment(string? sessionComment)
        {
            if (string.IsNullOrWhiteSpace(sessionComment))
            {
                return;
            }

            var client = this.officeClientManager.Value.LoadClient(this.FittingSupport.Value.ClientId);

            string shortDate = this.displayDateTimeProvider.Value.ToShortDateString(DateTime.Now); // the provider has no useNumerals form: its short date
            // The format itself uses invariant culture; the date text is already formatted by the
            // display provider. Argument 0 is the short date and argument 1 is the comment.
            string commentText =
                string.Format(
                    CultureInfo.InvariantCulture,
                    this.stringResolver.Value.GetString("String.SaveSettings.SessionComment.Format(ShortDate.Comment)"),
                    shortDate, sessionComment);

            // An empty or null comment is replaced. Otherwise the new line is appended after a
            // newline, so existing "A" becomes "A", a newline, and the dated comment.
            if (string.IsNullOrEmpty(client.Comment))
            {
                client.Comment = commentText;
            }
            else
            {
                client.Comment = client.Comment + Environment.NewLine + commentText;
            }

            // Nothing is persisted until this call; the earlier lines only change the loaded
            // client object.
            this.officeClientManager.Value.UpdateClient(client);
        }

        /// <summary>
        /// Subscribed on the main thread in Initialize. Marking Completed and raising
        /// CanExecuteChanged lets the UI re-enable SaveFittingSession after a save.
        /// </summary>
        private void OnSessionSaved(SessionSavedEvent obj)
        {
            using (LoggingExtensions.Logger<SaveSettingsModule>().CreatePerformanceSensor("EventHandler", "SaveSettingsModule"))
            {
                this.saveFittingSessionStatus = OperationStatus.Completed;
                this.saveFittingSessionCommand.RaiseCanExecuteChanged();
            }

            // The fitting-saved event is logged after the performance sensor scope has closed.
            this.performanceEventLogging?.Value.LogEvent("FittingSessionSaved");
        }

        /// <summary>
        /// Queries the binaural right-part paths of the BeamFormerAndNoiseReductionTransition model
        /// under NoiseSuppression, then reads the trimmers at those paths. The result is used for
        /// both sides.
        /// </summary>
        private Trimmer[] GetTrimmers(string sessionId)
        {
            string pathFilter = TrimmerPath.CreateBinaural(SystemPart.Right, null, "NoiseSuppression", "BeamFormerAndNoiseReductionTransition");
            string[] paths = this.trimmerManager.Value.QueryTrimmerPaths(sessionId, pathFilter);
            Trimmer[] trimmers = this.trimmerManager.Value.GetTrimmers(sessionId, paths);
            return trimmers;
        }

        /// <summary>
        /// Finds the trimmer whose model name is the transition model and whose first program slot
        /// equals this program's slot. Its value is turned into a label key. For example, a trimmer
        /// with value V gives
        /// "String.NoiseSuppression.BeamFormerAndNoiseReductionTransition.V.Label". No trimmers or
        /// no match yields an empty string.
        /// </summary>
        private string GetOpenSoundTransitionValue(Trimmer[] trimmers, int programIndex)
        {
            if (trimmers.IsNullOrEmpty())
            {
                return string.Empty;
            }

            // Trimmer paths carry slots as locator names, so the index is converted the same way
            // before comparing.
            string programSlot = ProgramManagerHelper.ToProgramSlot(programIndex).ToLocatorName();
            foreach (Trimmer trimmer in trimmers)
            {
                string modelName = TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.ModelName);
                string firstProgramSlot = TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.FirstProgramSlot);

                if (modelName == "BeamFormerAndNoiseReductionTransition" && firstProgramSlot == programSlot)
                {
                    string key = string.Format(CultureInfo.InvariantCulture, "String.NoiseSuppression.BeamFormerAndNoiseReductionTransition.{0}.Label", trimmer.Value);
                    return this.stringResolver.Value.GetString(key);
                }
            }

            // Didn't find it - return Empty
            return string.Empty;
        }
        #endregion

        /// <summary>
        /// The setter refreshes all three conditions even when the new value equals the old one.
        /// Each status write therefore re-evaluates the UI conditions.
        /// </summary>
        private SaveSettingsProcessStatus SaveSettingsProcessStatus
        {
            get
            {
                return this.saveSettingsProcessStatus;
            }
            set
            {
                this.saveSettingsProcessStatus = value;
                this.InvalidateSaveSettingsProcessStatusConditions();
            }
        }

        #region IPhoenixModule implementation

        /// <summary>
        /// A feature toggle picks the view type: SaveSettingsView or SaveSettingsOldView. Both
        /// branches register the same five view names with the same modes, so callers activate
        /// views by name without knowing which type is used. Commands, the session-saved
        /// subscription and the UI conditions are registered afterwards.
        /// </summary>
        public override void Initialize()
        {
            if (this.IsFeatureEnabled(FeatureName.SoundTrackAndBatteryLifeIndicator))
            {
                // Each factory configures the view model when the view is created. It passes the
                // mode and, for battery-protection views, the power management mode.
                this.RegisterViewFactory<SaveSettingsView, SaveSettingsViewModel>(
                "SaveSettingsBeforeQuitView",
                Regions.ModalDialogRegion,
                (vm) => this.ConfigureViewModel(vm, SaveSettingsMode.BeforeQuit));

                this.RegisterViewFactory<SaveSettingsView, SaveSettingsViewModel>(
                    "SaveSettingsBeforeClientStepView",
                    Regions.ModalDialogRegion,
                    (vm) => this.ConfigureViewModel(vm, SaveSettingsMode.BeforeClientStepOperation));

                this.RegisterViewFactory<SaveSettingsView, SaveSettingsViewModel>(
                    "SaveSettingsBeforeClientSwitchView",
                    Regions.ModalDialogRegion,
                    (vm) => this.ConfigureViewModel(vm, SaveSettingsMode.BeforeClientSwitch));

                // BatteryProtectionModeClientStepView
                this.RegisterViewFactory<SaveSettingsView, SaveSettingsViewModel>(
                    "SaveSettingsBatteryProtectionModeBeforeClientStepView",
                    Regions.ModalDialogRegion,
                    (vm) => this.ConfigureViewModel(vm, SaveSettingsMode.BeforeClientStepOperation, PowerManagementMode.BatteryProtectionMode));

                // BatteryProtectionModeQuitView
                this.RegisterViewFactory<SaveSettingsView, SaveSettingsViewModel>(
                    "SaveSettingsBatteryProtectionModeBeforeQuitView",
                    Regions.ModalDialogRegion,
                    (vm) => this.ConfigureViewModel(vm, SaveSettingsMode.BeforeQuit, PowerManagementMode.BatteryProtectionMode));
            } else {
                // Same names, modes and power modes as the branch above; only the view type
                // differs.
                this.RegisterViewFactory<SaveSettingsOldView, SaveSettingsViewModel>(
                "SaveSettingsBeforeQuitView",
                Regions.ModalDialogRegion,
                (vm) => this.ConfigureViewModel(vm, SaveSettingsMode.BeforeQuit));

                this.RegisterViewFactory<SaveSettingsOldView, SaveSettingsViewModel>(
                    "SaveSettingsBeforeClientStepView",
                    Regions.ModalDialogRegion,
                    (vm) => this.ConfigureViewModel(vm, SaveSettingsMode.BeforeClientStepOperation));

                this.RegisterViewFactory<SaveSettingsOldView, SaveSettingsViewModel>(
                    "SaveSettingsBeforeClientSwitchView",
                    Regions.ModalDialogRegion,
                    (vm) => this.ConfigureViewModel(vm, SaveSettingsMode.BeforeClientSwitch));

                // BatteryProtectionModeClientStepView
                this.RegisterViewFactory<SaveSettingsOldView, SaveSettingsViewModel>(
                    "SaveSettingsBatteryProtectionModeBeforeClientStepView",
                    Regions.ModalDialogRegion,
                    (vm) => this.ConfigureViewModel(vm, SaveSettingsMode.BeforeClientStepOperation, PowerManagementMode.BatteryProtectionMode));

                // BatteryProtectionModeQuitView
                this.RegisterViewFactory<SaveSettingsOldView, SaveSettingsViewModel>(
                    "SaveSettingsBatteryProtectionModeBeforeQuitView",
                    Regions.ModalDialogRegion,
                    (vm) => this.ConfigureViewModel(vm, SaveSettingsMode.BeforeQuit, PowerManagementMode.BatteryProtectionMode));
            }

            // Command to start monitoring connection lost
            this.RegisterCommand(new PhoenixCommand(_ => this.StartMonitoringConnectionLostExecute(), _ => true)
            {
                Id = "StartMonitoringConnectionLost"
            });

            // CheckForSaveBeforeQuit
            this.RegisterCommand(new PhoenixCommand(this.ExecuteCheckForSaveBeforeQuit, _ => true)
            {
                Id = "CheckForSaveBeforeQuit"
            });

            // CheckForSaveBeforeClientStep
            this.RegisterCommand(new PhoenixCommand(this.ExecuteCheckForSaveBeforeClientStep, _ => true)
            {
                Id = "CheckForSaveBeforeClientStep"
            });

            // CheckForSaveBeforeSwitchClient
            this.RegisterCommand(new PhoenixCommand(this.ExecuteCheckForSaveBeforeSwitchClient, _ => true)
            {
                Id = "CheckForSaveBeforeSwitchClient"
            });

            // SaveFittingSession
            this.saveFittingSessionCommand = new PhoenixCommand(
                this.ExecuteSaveFittingSession,
                this.CanExecuteSaveFittingSession)
            {
                Id = "SaveFittingSession"
            };
            // Registered from the stored field so that OnSessionSaved can later re-query
            // CanExecute on this same command.
            this.RegisterCommand(this.saveFittingSessionCommand);
            this.SubscribeToEvent<SessionSavedEvent>(this.OnSessionSaved, EventThread.MainThread);

            // Opens the client-switch dialog directly by name, without a prior change check.
            this.RegisterCommand(new PhoenixCommand(o => this.viewController.Value.ActivateView("SaveSettingsBeforeClientSwitchView"), _ => true)
            {
                Id = "ShowSaveSettingsBeforeClientSwitchView"
            });

            // Must come after anything that could be shown. The status setter refreshes these
            // conditions, and no status write happens earlier in Initialize.
            this.RegisterUIConditions();
        }

        /// <summary>
        /// Hands the current guard to the dialog's view model and clears the field, so each guard
        /// goes to at most one dialog. The next StartMonitoringConnectionLost creates a fresh
        /// guard. Without a power mode, FittingSoftwareMode is used.
        /// </summary>
        private void ConfigureViewModel(SaveSettingsViewModel viewModel, SaveSettingsMode mode, PowerManagementMode powerManagementMode = PowerManagementMode.FittingSoftwareMode)
        {
            viewModel.Configure(mode, this.SaveSettingsViewCloseCallback, powerManagementMode, this.disconnectGuard);
            this.disconnectGuard = null;
        }

        /// <summary>
        /// Only an explicit false result counts as Cancelled. Both true and null results are
        /// recorded as Completed.
        /// </summary>
        private void SaveSettingsViewCloseCallback(bool? dialogResult)
        {
            this.SaveSettingsProcessStatus = dialogResult == false ? SaveSettingsProcessStatus.Cancelled : SaveSettingsProcessStatus.Completed;
            this.Log().LogMessage(LoggerName, Level.Info, $"Save settings done with {this.SaveSettingsProcessStatus.FullName()} result");
        }

        #region CheckForSave

        /// <summary>
        /// The three command handlers differ only in their flags. Quit passes (true, false), client
        /// step passes (false, false), and client switch passes (false, true).
        /// </summary>
        private void ExecuteCheckForSaveBeforeQuit(object? payload)
        {
            this.CheckForSave(true, false);
        }

        private void ExecuteCheckForSaveBeforeClientStep(object? payload)
        {
            this.CheckForSave(false, false);
        }

        private void ExecuteCheckForSaveBeforeSwitchClient(object? payload)
        {
            this.CheckForSave(false, true);
        }

        /// <summary>
        /// Sets the status to Unknown, then checks the open client's session. Unsaved, non-empty
        /// changes give ChangesDetected, or Cancelled if the guard saw a lost connection. Otherwise
        /// the instruments are disconnected through the guard, and the call blocks until the
        /// disconnect finishes. With no client, or after a successful disconnect, the status ends
        /// as Nothing.
        /// </summary>
        private void CheckForSave(bool isQuit, bool isSwitchClient)
        {
            this.Log().LogMessage(LoggerName, Level.Info, "Checking for settings changes");
            // Going through Unknown first makes all three conditions false while the check runs.
            this.SaveSettingsProcessStatus = SaveSettingsProcessStatus.Unknown;
            this.Log().Debug($"Setting {nameof(this.SaveSettingsProcessStatus)} condition to {this.SaveSettingsProcessStatus.FullName()}");
            // if we have fittingsession
            if (this.FittingSupport.Value.ClientId != null)
            {
                var sessionSummary = this.sessionManager.Value.GetSessionSummary(this.FittingSupport.Value.SessionId);
                // An empty session counts as nothing to save, just like a saved one, and goes to
                // the disconnect path.
                if (!sessionSummary.IsEmpty && !sessionSummary.IsSaved)
                {
                    this.Log().LogMessage(LoggerName, Level.Info, "Settings changes detected");
                    // A connection already lost means the dialog is skipped, and the guard is
                    // dropped along with it.
                    if (this.disconnectGuard.CheckIfConnectionLostDetected())
                    {
                        this.SaveSettingsProcessStatus = SaveSettingsProcessStatus.Cancelled;
                        this.disconnectGuard = null;
                    }
                    else
                    {
                        this.SaveSettingsProcessStatus = SaveSettingsProcessStatus.ChangesDetected;
                        this.Log().Debug($"Setting {nameof(this.SaveSettingsProcessStatus)} condition to {this.SaveSettingsProcessStatus.FullName()}");
                    }

                    // Returning here keeps ChangesDetected or Cancelled from being overwritten by
                    // the Nothing assignment at the end.
                    return;
                }
                else
                {
                    // Lets this method wait for the disconnect callback before finishing the
                    // check.
                    ManualResetEvent instrumentsDisconnected = new ManualResetEvent(false);

                    // all changes saved. we can disconnect
                    UsageLoggingFeedbackIndicator(this.usageLogger.Value);
                    // The quit and client-switch flags are forwarded to the guard; the other three
                    // flags are false. The callback clears the guard, signals the wait, and
                    // records Cancelled when the result is false.
                    this.disconnectGuard.Disconnect(false, isQuit, isSwitchClient, false, false, (result) =>
                     {
                         this.disconnectGuard = null;
                         instrumentsDisconnected.Set();
                         if (!result)
                         {
                             this.SaveSettingsProcessStatus = SaveSettingsProcessStatus.Cancelled;
                         }
                     });
                    // Returns only after the disconnect callback has called Set.
                    instrumentsDisconnected.WaitOne();
                }
            }

            // Reached when no client is open or after the disconnect path.
            this.Log().LogMessage(LoggerName, Level.Info, "No settings changes");
            // Keeps a Cancelled result reported by the disconnect callback; any other status
            // becomes Nothing.
            if (this.SaveSettingsProcessStatus != SaveSettingsProcessStatus.Cancelled)
            {
                this.SaveSettingsProcessStatus = SaveSettingsProcessStatus.Nothing;
                this.Log().Debug($"Setting {nameof(this.SaveSettingsProcessStatus)} condition to {this.SaveSettingsProcessStatus.FullName()}");
            }
        }

        /// <summary>
        /// Logs the SessionExit feedback indicator with SessionSaved as its state. It is called
        /// just before disconnecting a session with nothing to save.
        /// </summary>
        internal static void UsageLoggingFeedbackIndicator(IUsageLogger usageLogger)
        {
            usageLogger.LogFeedbackIndicatorState("SessionExit", "SessionSaved");
        }

        #endregion

        /// <summary>
        /// Creates a guard only when none is held, so repeated calls reuse the existing one and
        /// start its monitoring again.
        /// </summary>
        private void StartMonitoringConnectionLostExecute()
        {
            if (this.disconnectGuard == null)
            {
                this.disconnectGuard = new DisconnectGuard(this.eventAggregator, this.connectManager, this.FittingSupport, this.officeIntegrationModule);
            }

            this.disconnectGuard.StartMonitoringConnectionLost();
        }

        #region UICondition

        /// <summary>
        /// Each condition is registered under its status's full name and is true only while the
        /// property equals that status. Each evaluation is also logged at debug level.
        /// </summary>
        private void RegisterUIConditions()
        {
            this.noChangesStatusCondition = this.RegisterUICondition(
                SaveSettingsProcessStatus.Nothing.FullName(),
                () =>
            {
                bool value = this.SaveSettingsProcessStatus == SaveSettingsProcessStatus.Nothing;
                this.Log().Debug($"Evaluating {SaveSettingsProcessStatus.Nothing.FullName()} condition; it is {value}");
                return value;
            });

            this.changesDetectedStatusCondition = this.RegisterUICondition(
                SaveSettingsProcessStatus.ChangesDetected.FullName(),
                () =>
            {
                bool value = this.SaveSettingsProcessStatus == SaveSettingsProcessStatus.ChangesDetected;
                this.Log().Debug($"Evaluating {SaveSettingsProcessStatus.ChangesDetected.FullName()} condition; it is {value}");
                return value;
            });

            this.cancelledStatusCondition = this.RegisterUICondition(
                SaveSettingsProcessStatus.Cancelled.FullName(),
                () =>
            {
                bool value = this.SaveSettingsProcessStatus == SaveSettingsProcessStatus.Cancelled;
                this.Log().Debug($"Evaluating {SaveSettingsProcessStatus.Cancelled.FullName()} condition; it is {value}");
                return value;
            });
        }

        /// <summary>
        /// Called from the status setter so that the UI re-reads all three conditions after every
        /// status write.
        /// </summary>
        private void InvalidateSaveSettingsProcessStatusConditions()
        {
            this.noChangesStatusCondition.Refresh();
            this.changesDetectedStatusCondition.Refresh();
            this.cancelledStatusCondition.Refresh();
        }
        #endregion

        #endregion
    }
}
