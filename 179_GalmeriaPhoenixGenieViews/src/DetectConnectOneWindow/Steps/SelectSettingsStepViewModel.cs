/*
 * Lets the user choose, for each connected side, where the settings that resolve a connection
 * conflict come from: the instrument itself, the last session, a new fitting or Transfer Settings.
 * Configure must run before Initialize, because Initialize reads PreviousSelectionData and
 * ConnectInfo without null checks. Initialize rebuilds each side's command list in Data and fixes
 * which commands are enabled. It then picks a default per side by a fixed priority and sets the
 * header, title and receiver warning. Clicking a command runs OnSubCommandExecute, which updates
 * SelectedSettings and may re-point the other side. Continue passes SelectedSettings to
 * ConfirmCallback, and Cancel publishes an abort event and disconnects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.TransferSettingsManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.DemoManager;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings.UsageLogging;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
// using Galmeria.Phoenix.GenieViews.Extensions; // namespace no part holds, nothing of it used
using Galmeria.Phoenix.GenieViews.Utils;
// using Galmeria.Phoenix.LoggingService; // namespace no part holds, nothing of it used
using IInstrumentData = Galmeria.Phoenix.GenieViews.Utils.IInstrumentData;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow.Steps
{
    #region Factory and Contract
    /// <summary>
    /// Represent base view model for SelectSettingsView and SimplisticDetectConnectOneWindowView.
    /// </summary>
    [Export(new[] { typeof(SelectSettingsStepViewModel), typeof(ISelectSettingsStepViewModel) }, IsSingleton = false)]
    public partial class SelectSettingsStepViewModel : PhoenixViewModelBase, ISelectSettingsStepViewModel, IOneWindowStepViewModel, INotifyPropertyChanged, ILoggable
    {
        // Callers create instances through this delegate and pass only the continue callback; the
        // other constructor parameters are filled in by composition.
        [ImportingFactory]
        public delegate ISelectSettingsStepViewModel Factory(Action continueCallback);

        // Most dependencies are Lazy, so none of them is resolved until its Value is first read.
        // The logger is optional; when it is absent, Logging stays null.
        [ImportingConstructor]
        public SelectSettingsStepViewModel(
            Action continueCallback,
            Lazy<ITransferSettingsManager> transferSettingsManager,
            Lazy<BusinessLogic.ProgramManager.IProgramManager> programManager,
            Lazy<ITransferSettingsUsageLogger> transferSettingsUsageLogger,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            IViewModelSupport viewModelSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<IInstrumentNameProvider> instrumentNameProvider,
            Lazy<IMenuAndToolBarCommandManager> menuAndToolbarCommandManager,
            Lazy<INavigationControl> navigationControl,
            IPhoenixStringResolver stringResolver,
            IKnowDetectedInstruments detectedInstruments,
            Lazy<IDetectConnectCommandWrapper> detectConnectCommandWrapper,
            DetectConnectUsageLogger.Factory detectConnectUsageLoggerFactory,
            Lazy<IConnectManager> connectManager,
            Lazy<IDemoFlexSupport> demoFlexSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<SelectSettingsStepViewModel>> logger = null)
            : base(viewModelSupport)
        {
            // Invoked by ExecuteContinue just before ConfirmCallback.
            this.continueCallback = continueCallback;
            this.detectConnectCommandWrapper = detectConnectCommandWrapper;
            // A separate usage logger is created for each instance, tagged with the view name, and
            // used when Continue is clicked.
            detectConnectUsageLogger = detectConnectUsageLoggerFactory(nameof(DetectConnectOneWindowView));
            // Starts with no sides; only Configure assigns sides. Initialize and
            // UpdateShouldShowReceiverWarning walk the sides present here.
            ConnectInfo = new Sideable<ConnectInfo>();

            this.transferSettingsManager = transferSettingsManager;
            this.programManager = programManager;
            this.transferSettingsUsageLogger = transferSettingsUsageLogger;
            this.temporarySessionManager = temporarySessionManager;
            this.fittingSupport = fittingSupport;
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.instrumentNameProvider = instrumentNameProvider;
            this.menuAndToolbarCommandManager = menuAndToolbarCommandManager;
            this.navigationControl = navigationControl;
            this.stringResolver = stringResolver;
            this.detectedInstruments = detectedInstruments;
            this.connectManager = connectManager;
            this.demoFlexSupport = demoFlexSupport;

            // Stays null when no logger was injected.
            Logging = logger?.Value;
        }
    }
    #endregion

    #region Properties
    /// <summary>
    /// Represent base view model for SelectSettingsView and SimplisticDetectConnectOneWindowView.
    /// </summary>
    public partial class SelectSettingsStepViewModel
    {
        /// <summary>
        /// Set in Initialize. It lets Instrument stay selectable despite a fitting-level conflict
        /// on the other side. It also enables New Fitting when this side has a fitting-level
        /// conflict, and it narrows NotificationsFilter. It stays false until Initialize runs.
        /// </summary>
        private bool isDetecting;
        private readonly Action continueCallback;
        private readonly Lazy<IDetectConnectCommandWrapper> detectConnectCommandWrapper;
        private readonly IDetectConnectUsageLogger detectConnectUsageLogger;
        private readonly Lazy<ITransferSettingsManager> transferSettingsManager;
        private readonly Lazy<BusinessLogic.ProgramManager.IProgramManager> programManager;
        private readonly Lazy<ITransferSettingsUsageLogger> transferSettingsUsageLogger;
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<IInstrumentNameProvider> instrumentNameProvider;
        private readonly Lazy<IMenuAndToolBarCommandManager> menuAndToolbarCommandManager;
        private readonly Lazy<INavigationControl> navigationControl;
        private readonly IPhoenixStringResolver stringResolver;
        private readonly Lazy<IConnectManager> connectManager;
        private readonly Lazy<IDemoFlexSupport> demoFlexSupport;
        private readonly IKnowDetectedInstruments detectedInstruments;

        /// <summary>
        /// Priority order used by UpdateSelectedSubCommand: the first entry whose command exists
        /// and can execute on a side becomes that side's default. For example, if Instrument is
        /// disabled and Last Session is enabled, Last Session is chosen even when New Fitting is
        /// also enabled.
        /// </summary>
        private readonly SettingSelection[] orderedSelection =
        {
            SettingSelection.Instrument,
            SettingSelection.LastSession,
            SettingSelection.NewFitting,
            SettingSelection.TransferSettings
        };

        /// <summary>
        /// Returns a resource key, not text; UpdateHeaderAndTitle resolves it into Title.
        /// </summary>
        public string TitleCompatibleKey => IsFeatureEnabled(FeatureName.NewConnectDetect) ? "String.Zentatra.ConnectDetect.SelectSettings.Compatible.Title" : "String.ConnectDetect.SelectSettings.Compatible.Title";

        public string TitleIncompatibleKey => IsFeatureEnabled(FeatureName.NewConnectDetect) ? "String.Zentatra.ConnectDetect.SelectSettings.Incompatible.Title" : "String.ConnectDetect.SelectSettings.Incompatible.Title";

        /// <summary>
        /// Defines whether Cancel action is available. 
        /// </summary>
        public bool CanCancel => true;

        public bool CanPreviewSelectedInstruments => true;

        /// <summary>
        /// Defines whether details of selected solution should be displayed.
        /// </summary>
        public bool DisplaySelectedInstrumentDetails => false;

        /// <summary>
        /// Defines whether it is possible to change the fitting level before confirming selected solution.
        /// </summary>
        public bool CanChangeFittingLevel => false;

        public bool CanDisplayNotifications => true;

        /// <summary>
        /// Database exchange is blocked for any not updated instrument.
        /// When we transfer settings from one instrument to other one (so called Dual Instrument Programming) the database will be exchanged between those two instruments.
        /// Then DemoFlex description from instrument that had DemoFlex design active will be displayed on instrument that didn't include design previously.
        /// Full resolution of those implications is not yet explored, so to not break anything, those cases are blocked.
        /// </summary>
        public bool ShallUpdateDemoFlexUpdateButtonDescription => false;

        /// <summary>
        /// Both Left and Right objects always exist, even when only one side is connected.
        /// CanExecuteContinue and InitializeInstrumentData rely on this: they read Data for a side
        /// without checking that the side object exists.
        /// </summary>
        public Sideable<SelectSettingsData> Data { get; } = new Sideable<SelectSettingsData>
        {
            Left = new SelectSettingsData(),
            Right = new SelectSettingsData()
        };

        /// <summary>
        /// Filled side by side by Configure.
        /// </summary>
        public Sideable<ConnectInfo> ConnectInfo { get; }

        /// <summary>
        /// Written by UpdateShouldShowReceiverWarning.
        /// </summary>
        public Sideable<bool> ShouldShowReceiverWarning { get; } = new Sideable<bool>();

        public ReadOnlySideable<bool> CanChangeSelection { get; } = new ReadOnlySideable<bool>();

        /// <summary>
        /// Each side is Unknown until a command is selected. This whole object is what
        /// ConfirmCallback receives.
        /// </summary>
        public Sideable<SettingSelection> SelectedSettings { get; } = new Sideable<SettingSelection>();

        /// <summary>
        /// Must be set, normally by Configure, before Initialize or UpdateHeaderAndTitle runs; both
        /// dereference it directly.
        /// </summary>
        public PreviousSelectionData PreviousSelectionData { get; set; }

        /// <summary>
        /// Called by ExecuteContinue with SelectedSettings after continueCallback. It must be
        /// non-null by then.
        /// </summary>
        public Action<Sideable<SettingSelection>> ConfirmCallback { get; set; }

        /// <summary>
        /// Built by UpdateHeaderAndTitle from two resolved strings.
        /// </summary>
        public string Header { get; private set; }

        /// <summary>
        /// Created in AddCommands and added to Commands there.
        /// </summary>
        public UICommand ContinueCommand { get; private set; }

        public string FooterLabel => null;

        // use just one id to the whole One-Window View to avoid confusion of users 
        public override string HelpId { get { return "Help.7_Detection"; } }

        /// <summary>
        /// Defines notifications that should be displayed in the view.
        /// </summary>
        public IReadOnlyCollection<string> NotificationsFilter
        {
            get
            {
                // While the Detect command is both available and executable, only the
                // different-receivers notification passes the filter. Otherwise the fitting-level,
                // wire-length and DemoFlex notifications pass too. Before Initialize runs,
                // isDetecting is false, so the full list is returned. The entries are notification
                // keys, not display text.
                if (!isDetecting)
                {
                    return new[]
                    {
                        "String.ConnectDetect.Warning.DifferentReceivers",
                        "String.ConnectDetect.Status.SmartSpeakerModule.InternalFittingLevelMisalignment.Format(PreviousFittingLevel)",
                        "String.ConnectDetect.Status.SmartSpeakerModule.SessionFittingLevelMisalignment.Format(PreviousFittingLevel)",
                        "String.ConnectDetect.Status.SmartSpeakerModule.WireLengthDifferent.Format(PreviousWireLength)",
                        "String.ConnectDetect.DemoFlex.MaxFittingsExceeded"
                    };
                }

                return new[]
                {
                    "String.ConnectDetect.Warning.DifferentReceivers"
                };
            }
        }

        public ILogging Logging { get; }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Represent base view model for SelectSettingsView and SimplisticDetectConnectOneWindowView.
    /// </summary>
    public partial class SelectSettingsStepViewModel
    {
        /// <summary>
        /// The order of steps matters. All commands for every side are built first. Only then are
        /// instrument data loaded, the header set, defaults selected and the receiver warning
        /// computed. The Instrument command's enable check reads the opposite side's commands,
        /// which must already exist when the defaults are picked.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // True only when both Left and Right are compatible. Both values are read even when
            // only one side is connected.
            var isPreviousSelectionCompatibleIgnoringReleasePackage =
                PreviousSelectionData.IsDetectedHISystemCompatibleIgnoringReleasePackage.Left &&
                PreviousSelectionData.IsDetectedHISystemCompatibleIgnoringReleasePackage.Right;

            // A side also counts as compatible when it is missing and the other side has a
            // PairingMismatch conflict.
            var isPreviousSelectionCompatibleConsideringReleasePackage =
                SideCompatibleConsideringReleasePackageAndConnection(StrictSide.Left) &&
                SideCompatibleConsideringReleasePackageAndConnection(StrictSide.Right);

            // Detection counts as active only when the Detect menu command is both available and
            // executable right now.
            isDetecting = menuAndToolbarCommandManager.Value.IsAvailable("MenuAndToolBar.Detect") &&
                          menuAndToolbarCommandManager.Value.CanExecute("MenuAndToolBar.Detect");

            // These two conflicts are checked across all of ConnectInfo rather than per side. A
            // conflict on either side therefore affects both sides' commands.
            var hasSerialNumberConflict = ConnectInfo.HasConflict(ConnectConflictType.NotCompatibleHardwareSerialNumber);
            var hasFittingLevelConflict = ConnectInfo.HasConflict(ConnectConflictType.InstrumentFittingLevelMisalignment);
            // The session registered as a Transfer Settings source candidate. It is used to
            // validate Transfer Settings and is passed to the usage log.
            var activeSession = temporarySessionManager.Value.GetFirstActiveSession(TemporarySessionOwner.CommonOwners.TransferSettingsSourceCandidate);

            foreach (var side in ConnectInfo.StrictSides())
            {
                // Each run replaces the side's command list and resets its selection to Unknown,
                // so running Initialize again does not duplicate commands.
                Data.Value(side).Settings = new HierarchicalUICommand();
                SelectedSettings.Assign(side, SettingSelection.Unknown);

                // Either the FactoryNew or the FactoryNewLegacy conflict marks the side as factory
                // new.
                var isFactoryNew = ConnectInfo.HasConflict(side, ConnectConflictType.FactoryNew,
                    ConnectConflictType.FactoryNewLegacy);

                var hasWrongSideConflict = ConnectInfo.HasConflict(side, ConnectConflictType.PairingSides);

                var dataLeakage = IsDataLeakageScenario(side);

                var instrumentFittingLevelConflict = ConnectInfo.HasConflict(side, ConnectConflictType.InstrumentFittingLevelMisalignment);
                // Every per-side blocker must be absent. A fitting-level conflict on any side also
                // blocks this side unless detection is active. Example: Right has
                // InstrumentFittingLevelMisalignment and isDetecting is false. Then
                // hasFittingLevelConflict is true, so Left's Instrument command is disabled too.
                var canSelectInstrument = !isFactoryNew && !hasWrongSideConflict && !dataLeakage && !instrumentFittingLevelConflict &&
                                          (!hasFittingLevelConflict || isDetecting);
                // The description key is computed once, when AddSolutionCommand invokes the
                // resolver during this call. The enable check is a delegate, though, so it reads
                // the opposite side's commands each time CanExecute runs, which by then includes
                // that side's full list.
                AddSolutionCommand(side, "String.ConnectDetect.SelectSettings.Instrument",
                    () => GetDescriptionOfUseInstrumentSettings(isFactoryNew, hasWrongSideConflict, dataLeakage, IsOnlyTransferSettingsEnabled(side), instrumentFittingLevelConflict),
                    SettingSelection.Instrument, () => canSelectInstrument && !IsOnlyTransferSettingsEnabled(side.Flip()));

                // Any one of the three reasons makes New Fitting the required, enabled resolution.
                // Example: the previous selection is in tuning and compatible, and detection is
                // off. Then isNewResolution stays false.
                var isNewResolution = false;
                isNewResolution |= !PreviousSelectionData.IsPreviousSelectionInTuning;
                isNewResolution |= !isPreviousSelectionCompatibleConsideringReleasePackage;
                isNewResolution |= isDetecting && instrumentFittingLevelConflict;
                // Without a new resolution, New Fitting still appears when the
                // IsTransferSettingsEnabled condition holds, but disabled and with the ".Disabled"
                // tooltip.
                if (EvaluateCondition("IsTransferSettingsEnabled", null) || isNewResolution)
                {
                    var description = stringResolver.GetString(isNewResolution
                        ? "String.ConnectDetect.SelectSettings.NewFitting.ToolTip"
                        : "String.ConnectDetect.SelectSettings.NewFitting.ToolTip.Disabled");

                    AddSolutionCommand(side, "String.ConnectDetect.SelectSettings.NewFitting", description, SettingSelection.NewFitting, isNewResolution);
                }

                // False only when the previous selection is in tuning, is compatible and a
                // serial-number conflict exists. In that case every Last Session branch below is
                // skipped, and only the Transfer Settings branch can still add a command.
                var isPreviousSelectionCommandSessionReady = !(PreviousSelectionData.IsPreviousSelectionInTuning &&
                                                               isPreviousSelectionCompatibleConsideringReleasePackage &&
                                                               hasSerialNumberConflict);

                // At most one branch of this chain runs, so each side gets at most one Last
                // Session entry or one Transfer Settings entry, never both. Only this first branch
                // adds an enabled Last Session command.
                if (PreviousSelectionData.IsPreviousSelectionInTuning
                    && isPreviousSelectionCompatibleConsideringReleasePackage
                    && isPreviousSelectionCommandSessionReady)
                {
                    var description = stringResolver.GetString("String.ConnectDetect.SelectSettings.Session.ToolTip");
                    AddSolutionCommand(side, "String.ConnectDetect.SelectSettings.Session", description, SettingSelection.LastSession, true);
                }
                else if (PreviousSelectionData.IsPreviousSelectionInTuning
                         && isPreviousSelectionCompatibleIgnoringReleasePackage
                         && isPreviousSelectionCommandSessionReady)
                {
                    // The previous selection would be compatible apart from the release package,
                    // so Last Session is listed but disabled with the outdated-firmware tooltip.
                    var description =
                        stringResolver.GetString("String.ConnectDetect.SelectSettings.Session.ToolTip.Disabled.OutdatedFirmware");
                    AddSolutionCommand(side, "String.ConnectDetect.SelectSettings.Session", description, SettingSelection.LastSession, false);
                }
                else if (!PreviousSelectionData.IsAnyPreviousSelectionInTuning
                         && isPreviousSelectionCompatibleIgnoringReleasePackage
                         && isPreviousSelectionCommandSessionReady)
                {
                    // Nothing from the previous selection is in tuning, although the system is
                    // compatible. Last Session is listed as disabled with the prefitting tooltip.
                    var description =
                        stringResolver.GetString("String.ConnectDetect.SelectSettings.Session.ToolTip.Disabled.Prefitting");
                    AddSolutionCommand(side, "String.ConnectDetect.SelectSettings.Session", description, SettingSelection.LastSession, false);
                }
                else if (!PreviousSelectionData.IsAnyPreviousSelectionInTuning
                         && PreviousSelectionData.IsNewClientScenario
                         && isPreviousSelectionCommandSessionReady)
                {
                    // A new client with nothing in tuning has no session to reuse, so the entry is
                    // shown disabled.
                    var description =
                        stringResolver.GetString("String.ConnectDetect.SelectSettings.Session.ToolTip.Disabled.NoSession");
                    AddSolutionCommand(side, "String.ConnectDetect.SelectSettings.Session", description, SettingSelection.LastSession, false);
                }
                else if (EvaluateCondition("IsTransferSettingsEnabled", true))
                {
                    // In the InstrumentUpdater task, a previous selection that is out of tuning
                    // but compatible apart from the release package gets the disabled
                    // outdated-firmware entry instead of Transfer Settings.
                    if (!PreviousSelectionData.IsPreviousSelectionInTuning
                        && isPreviousSelectionCompatibleIgnoringReleasePackage
                        && navigationControl.Value.Task == "InstrumentUpdater"
                        && isPreviousSelectionCommandSessionReady)
                    {
                        var description =
                            stringResolver.GetString("String.ConnectDetect.SelectSettings.Session.ToolTip.Disabled.OutdatedFirmware");
                        AddSolutionCommand(side, "String.ConnectDetect.SelectSettings.Session", description, SettingSelection.LastSession, false);
                    }
                    else
                    {
                        // The status decides both the tooltip and whether the command is enabled.
                        // Only Valid enables it. For statuses the switch does not handle, the
                        // description stays null.
                        var transferSettingsStatus = GetTransferSettingsValidity(activeSession, out var description);
                        var transferSettingsEnabled = transferSettingsStatus == TransferSettingsValidationStatus.Valid;
                        // Availability is logged each time this branch runs, which means once per
                        // side per Initialize.
                        transferSettingsUsageLogger.Value.LogTransferSettingsAvailabilityInConflictResolution(
                            activeSession, fittingSupport.Value.SessionId, transferSettingsEnabled
                                ? TransferSettingsAvailabilityInConflictResolution.Available
                                : TransferSettingsAvailabilityInConflictResolution.NotAvailable,
                            transferSettingsEnabled ? transferSettingsStatus.ToString() : null);

                        AddSolutionCommand(side, "String.ConnectDetect.SelectSettings.TransferSettings", description,
                            SettingSelection.TransferSettings, transferSettingsEnabled);
                    }
                }
            }

            // Must run before UpdateShouldShowReceiverWarning, which inspects InstrumentData for
            // smart speaker module data. CanExecuteContinue also reads it.
            InitializeInstrumentData();
            UpdateHeaderAndTitle();
            // Runs after both sides' lists are complete, so that cross-side enable checks see
            // every command.
            UpdateSideableSelectedSubCommand();
            UpdateShouldShowReceiverWarning();
        }

        /// <summary>
        /// A null argument is ignored and leaves all state unchanged. A null ConnectInfo leaves the
        /// sides as they were, but PreviousSelectionData and ConfirmCallback are still replaced.
        /// Incoming sides overwrite existing ones; sides absent from the input are not removed.
        /// </summary>
        public void Configure(ConnectionData connectionData)
        {
            this.Log().Debug(nameof(Configure));
            if (connectionData == null) { return; }
            if (connectionData.ConnectInfo != null)
            {
                this.Log().Debug("Configure - setting up ConnectInfo");

                foreach (var side in connectionData.ConnectInfo.StrictSides())
                {
                    ConnectInfo.Assign(side, connectionData.ConnectInfo.Value(side));
                }
            }

            PreviousSelectionData = connectionData.PreviousSelectionData;
            ConfirmCallback = connectionData.ConfirmCallback;
        }

        /// <summary>
        /// The abort event is published before the active fitting session is disconnected.
        /// </summary>
        public void Cancel()
        {
            this.Log().Debug(nameof(Cancel));
            PublishEvent(new ConnectionConflictsAbortRequestedEvent());

            detectConnectCommandWrapper.Value.ExecuteDisconnect(ActiveFittingSessionId);
        }
    }
    #endregion

    #region Private
    /// <summary>
    /// Represent base view model for SelectSettingsView and SimplisticDetectConnectOneWindowView.
    /// </summary>
    public partial class SelectSettingsStepViewModel
    {
        /// <summary>
        /// Continue is enabled through CanExecuteContinue. It is marked preferred only when the
        /// NewConnectDetect feature is on.
        /// </summary>
        protected override void AddCommands()
        {
            base.AddCommands();
            ContinueCommand = new UICommand(ExecuteContinue, CanExecuteContinue)
            {
                Id = "Ok",
                LabelKey = "String.Common.Command.Ok.Label",
                IsPreferred = IsFeatureEnabled(FeatureName.NewConnectDetect)
            };
            Commands.Add(ContinueCommand);
        }

        /// <summary>
        /// The receiver warning is recomputed before the change notification, so listeners see a
        /// consistent state.
        /// </summary>
        private void OnSelectionChanged()
        {
            this.Log().Debug(nameof(OnSelectionChanged));
            UpdateShouldShowReceiverWarning();
            RaisePropertyChanged(nameof(SelectedSettings), nameof(OnSelectionChanged));
        }

        // if there is any source of HiProgramming we do not want to show any warning related to HearingInstruments in connection status
        private void UpdateShouldShowReceiverWarning()
        {
            // If any side has a smart speaker module with data, the method returns early and
            // leaves the existing per-side flags unchanged rather than clearing them. A side
            // without instrument data passes a null key.
            if (Data.Any(x => InstrumentFeatures.HasSmartSpeakerModuleWithData(x.InstrumentData?.InstrumentKey)))
            {
                return;
            }

            foreach (var side in ConnectInfo.StrictSides())
            {
                // One property-change notification is raised for each side visited.
                ShouldShowReceiverWarning.Assign(side, GetReceiverWarningState(SelectedSettings.Value(side), ConnectInfo.Value(side).Conflicts));
                RaisePropertyChanged(nameof(ShouldShowReceiverWarning), nameof(UpdateShouldShowReceiverWarning));
            }
        }

        /// <summary>
        /// Conflicts must be non-null, because Enumerable.Contains throws on a null source.
        /// Example: Last Session is selected and the side has a DifferentReceiver conflict, giving
        /// true. Instrument with the same conflict gives false.
        /// </summary>
        private static bool GetReceiverWarningState(SettingSelection setting, ConnectConflictType[] conflicts) =>
            (setting == SettingSelection.LastSession || setting == SettingSelection.TransferSettings) &&
            conflicts.Contains(ConnectConflictType.DifferentReceiver);

        /// <summary>
        /// Checks whether Transfer Settings is the only enabled settings command on the given side.
        /// </summary>
        /// <param name="side">Side whose settings commands are checked.</param>
        private bool IsOnlyTransferSettingsEnabled(StrictSide side)
        {
            // Before Initialize builds a side's list, the side counts as not
            // Transfer-Settings-only.
            if (Data.Value(side)?.Settings == null)
            {
                return false;
            }

            var instrumentSettingsCommands = Data.Value(side).Settings.Subcommands;
            // True only when no enabled command other than Transfer Settings exists and at least
            // one enabled Transfer Settings command does. Example: Instrument and New Fitting are
            // disabled and Transfer Settings is enabled, giving true. If Transfer Settings is also
            // disabled, the result is false.
            if (instrumentSettingsCommands.Count(cmd => cmd.IsEnabled && cmd.Id != SettingSelection.TransferSettings.ToString()) == 0)
            {
                return instrumentSettingsCommands.Any(cmd => cmd.IsEnabled && cmd.Id == SettingSelection.TransferSettings.ToString());
            }

            return false;
        }

        /// <summary>
        /// Looks up the detected instrument on the side's communication port. When none is found,
        /// it reports a non-demo instrument with a null serial number to the data-leakage check.
        /// </summary>
        private bool IsDataLeakageScenario(StrictSide side)
        {
            var port = ConnectInfo.Value(side).CommunicationChannel;
            var instrumentData = detectedInstruments.DetectedInstruments.GetInstrumentOnPort(port);
            return connectManager.Value.IsDataLeakage(ActiveFittingSessionId, instrumentData?.IsDemoFlexInstrument ?? false,
                instrumentData?.SerialNumber);
        }

        /// <summary>
        /// Returns a resource key, not text, checked in a fixed priority. Example: a side that is
        /// both factory new and on the wrong side gets the FactoryNew key. Both operands of the
        /// single | are plain bools, so it gives the same result as ||.
        /// </summary>
        private string GetDescriptionOfUseInstrumentSettings(bool isFactoryNew, bool hasWrongSideConflict, bool dataLeakage,
            bool isOnlyTransferSettingsEnabledOnOpposingSide, bool instrumentFittingLevelConflict)
        {
            if (isFactoryNew)
            {
                return "String.ConnectDetect.SelectSettings.Instrument.Tooltip.Disabled.FactoryNew";
            }

            if (hasWrongSideConflict)
            {
                return "String.ConnectDetect.SelectSettings.Instrument.Tooltip.Disabled.WrongSide";
            }

            if (dataLeakage)
            {
                return "String.ConnectDetect.SelectSettings.Instrument.Tooltip.Disabled.DataLeakage";
            }

            if (isOnlyTransferSettingsEnabledOnOpposingSide | instrumentFittingLevelConflict)
            {
                return "String.ConnectDetect.SelectSettings.Instrument.Tooltip.Disabled";
            }
            
            return "String.ConnectDetect.SelectSettings.Instrument.Tooltip";
        }

        #region TransferSettingsValidity
        /// <summary>
        /// Sides missing from ConnectInfo or marked NotSupported get null InstrumentData. Later
        /// checks then skip them as having no instrument.
        /// </summary>
        private void InitializeInstrumentData()
        {
            foreach (var sideKey in Data.StrictSides())
            {
                if (!ConnectInfo.HasSide(sideKey) || ConnectInfo.IsInStatus(sideKey, InstrumentConnectionStatus.NotSupported))
                {
                    Data.Value(sideKey).InstrumentData = null;
                    continue;
                }

                var port = ConnectInfo.Value(sideKey).CommunicationChannel;
                Data.Value(sideKey).InstrumentData = detectedInstruments.DetectedInstruments.GetInstrumentOnPort(port);
            }
        }

        /// <summary>
        /// Builds one label per side of the source session, in the reverse of the snapshot's side
        /// order. Each label key includes the side name, for example
        /// "...InstrumentInfoLabel.Left.Format(InstrumentInfoLabel)" for Left. The labels are
        /// joined with ", " and placed into the tooltip format using the invariant culture.
        /// </summary>
        private string GetTooltipWithInstruments(string tooltipStringFormatKey, string sessionIdWithInstrumentsToShow)
        {
            var sessionInstruments = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(sessionIdWithInstrumentsToShow);

            var descriptionList = new List<string>();
            foreach (var side in sessionInstruments.StrictSides().Reverse())
            {
                var instrumentName = instrumentNameProvider.Value.GetLocalizedInstrumentName(sessionInstruments.Value(side));
                
                var label = stringResolver.GetString(
                        $"String.TransferSettingsStartDialog.SessionInfo.InstrumentInfoLabel.{side}.Format(InstrumentInfoLabel)");
                descriptionList.Add(string.Format(label, instrumentName));
            }

            var descriptionKey = stringResolver.GetString(tooltipStringFormatKey);
            var tooltip = string.Format(CultureInfo.InvariantCulture, descriptionKey, string.Join(", ", descriptionList));
            return tooltip;
        }

        /// <summary>
        /// The description stays null for any status not listed in the switch.
        /// </summary>
        private TransferSettingsValidationStatus GetTransferSettingsValidity(string tsSourceSessionCandidate, out string description)
        {
            description = null;

            var transferSettingsStatus = transferSettingsManager.Value.IsTransferSettingsValid(tsSourceSessionCandidate, fittingSupport.Value.SessionId);
            switch (transferSettingsStatus)
            {
                case TransferSettingsValidationStatus.NoSourceSession:
                    description = stringResolver.GetString("String.ConnectDetect.SelectSettings.TransferSettings.Tooltip.Disabled.NoSourceSession");
                    break;
                case TransferSettingsValidationStatus.BinauralConflict:
                    description = stringResolver.GetString("String.ConnectDetect.SelectSettings.TransferSettings.Tooltip.Disabled.BinauralConflict");
                    break;
                case TransferSettingsValidationStatus.RationaleMissing:
                    // The rationale name comes from the first program on the left when the left
                    // side exists and has programs. Otherwise it comes from the right side's first
                    // program, which must then exist. Example: left is absent, so
                    // Right.Programs[0] supplies the name.
                    var instrumentConfiguration = programManager.Value.GetCurrentConfiguration(tsSourceSessionCandidate);
                    var rationale = instrumentConfiguration.HasSide(StrictSide.Left) &&  instrumentConfiguration.Left.Programs.Any()
                                        ? instrumentConfiguration.Left.Programs[0].RationaleValue.Name
                                        : instrumentConfiguration.Right.Programs[0].RationaleValue.Name;

                    description = string.Format(CultureInfo.InvariantCulture,
                        stringResolver.GetString("String.ConnectDetect.SelectSettings.TransferSettings.Tooltip.Disabled.RationaleNotAvailable.Format(Rationale)"), 
                        stringResolver.GetString("String.Common.Rationale." + rationale));
                    break;
                case TransferSettingsValidationStatus.Valid:
                    description = GetTooltipWithInstruments("String.ConnectDetect.SelectSettings.TransferSettings.Tooltip.Format(InstrumentNamesWithSides)", tsSourceSessionCandidate);
                    break;
                case TransferSettingsValidationStatus.InvalidTransferSides:
                    description = stringResolver.GetString("String.ConnectDetect.SelectSettings.TransferSettings.Tooltip.Disabled.TransferSidesIncompatibility");
                    break;
                case TransferSettingsValidationStatus.IncompatiblePlatformTarget:
                    description = stringResolver.GetString("String.ConnectDetect.SelectSettings.TransferSettings.Tooltip.Disabled.IncompatiblePlatformTarget");
                    break;
            }

            return transferSettingsStatus;
        }
        #endregion

        // We know it was not compatible. We need to check if it would be compatible when we ignore pairing differences.
        // If it is immediately incompatible with a pairing difference, we don't want the user to select it.
        private bool SideCompatibleConsideringReleasePackageAndConnection(StrictSide side) =>
            (!ConnectInfo.HasSide(side) &&
            ConnectInfo.Value(side.Flip()).HasConflict(ConnectConflictType.PairingMismatch)) ||
            PreviousSelectionData.IsDetectedHISystemCompatibleConsideringReleasePackage.Value(side);

        /// <summary>
        /// The description is already resolved text, and the enabled state is a fixed value
        /// captured at creation, so this command never changes availability. The Id is the
        /// selection name that SelectCommandIfPossible and IsOnlyTransferSettingsEnabled match on.
        /// </summary>
        private void AddSolutionCommand(StrictSide side, string labelKey, string description, SettingSelection selection, bool canExecute)
        {
            var command = new UICommand(() => OnSubCommandExecute(side, selection), () => canExecute)
            {
                LabelKey = labelKey,
                Id = selection.ToString(),
                Description = description
            };

            Data.Value(side).Settings.Subcommands.Add(command);
        }

        /// <summary>
        /// The label and description are supplied as resolver delegates built from keys. The
        /// description key itself is computed once here. The canExecute delegate is kept and
        /// re-evaluated whenever the command is queried.
        /// </summary>
        private void AddSolutionCommand(StrictSide side, string labelKey, Func<string> descriptionKeyResolver, SettingSelection selection, Func<bool> canExecute)
        {
            var command = new UICommand(() => OnSubCommandExecute(side, selection), canExecute)
            {
                Id = selection.ToString(),
            };

            command.SetResourceDelegates(stringResolver.GetStringResolver(labelKey),
                stringResolver.GetStringResolver(descriptionKeyResolver.Invoke()));

            Data.Value(side).Settings.Subcommands.Add(command);
        }

        /// <summary>
        /// When the other side has no selection yet, for example because it is absent, only a
        /// change notification follows.
        /// </summary>
        private void OnSubCommandExecute(StrictSide side, SettingSelection selection)
        {
            SelectedSettings.Assign(side, selection);

            var otherSide = side.Flip();
            if (SelectedSettings.Value(otherSide) == SettingSelection.Unknown)
            {
                OnSelectionChanged();
                return;
            }

            if (selection == SettingSelection.TransferSettings)
            {
                // If user selected Transfer Settings on one side, we also try to select it on the other side
                // to avoid the situation where we cannot continue because the conflict resolution cannot be performed due to the other side having Transfer Setting selected
                SelectCommandIfPossible(otherSide, selection);
            }
            else if (Data.Value(otherSide).Settings.SelectedSubcommand.Id == SettingSelection.TransferSettings.ToString())
            {
                // If user is changing the command on one side and the other side has Transfer Settings selected
                // we try to point the other side to another possible solution for convenience of an user
                UpdateSelectedSubCommand(side.Flip(), selection);
            }

            OnSelectionChanged();
        }

        /// <summary>
        /// The first loop evaluates every command's CanExecute on every side before the second loop
        /// picks any defaults.
        /// </summary>
        private void UpdateSideableSelectedSubCommand()
        {
            // Update the value for all Instruments settings commands.
            foreach (var side in ConnectInfo.StrictSides())
            {
                Data.Value(side).Settings.Subcommands.ForEach(x => x.CanExecute(null));
            }

            // Select most appropriate option on each of supported sides. 
            foreach (var side in ConnectInfo.StrictSides())
            {
                UpdateSelectedSubCommand(side);
            }
        }

        /// <summary>
        /// Select least aggressive setting resolution.
        /// At least one side is always Compatible, so this will never result in clearing selection of both sides and is guaranteed to find at least one executable command.
        /// </summary>
        /// <param name="side">Side for which command was changed.</param>
        /// <param name="preferredSelection">Forces selection of new command independently from condition check</param>
        private void UpdateSelectedSubCommand(StrictSide side, SettingSelection preferredSelection = SettingSelection.Unknown)
        {
            // Enforce preferred selection.
            if (preferredSelection != SettingSelection.Unknown && SelectCommandIfPossible(side, preferredSelection))
            {
                return;
            }

            // Select first available command from sorted by priority if possible.
            for (int i = 0; i < orderedSelection.Length; i++)
            {
                // If no command on the side can execute, the selection keeps its previous value,
                // which is Unknown right after Initialize.
                if (SelectCommandIfPossible(side, orderedSelection[i]))
                {
                    break;
                }
            }
        }
        
        /// <summary>
        /// Matches by Id and current CanExecute; with duplicate Ids, the first executable one wins.
        /// This sets both the UI's selected subcommand and SelectedSettings, but raises no
        /// notification, so callers must call OnSelectionChanged themselves.
        /// </summary>
        private bool SelectCommandIfPossible(StrictSide side, SettingSelection uiSettingSelection)
        {
            var firstAvailableCommand = Data.Value(side).Settings.Subcommands.
                FirstOrDefault(command => command.Id == uiSettingSelection.ToString() && command.CanExecute(null));

            if (firstAvailableCommand != null)
            {
                Data.Value(side).Settings.SelectedSubcommand = firstAvailableCommand;
                SelectedSettings.Assign(side, uiSettingSelection);
                return true;
            }

            return false;
        }

        [LanguageChangeAware]
        private void UpdateHeaderAndTitle()
        {
            // && binds tighter than ||, so a new-client scenario alone yields the compatible
            // texts. Otherwise both sides must be compatible ignoring the release package, with
            // neither a serial-number nor a fitting-level conflict. Example: a new client with
            // both sides incompatible still gets the Compatible header.
            var isPreviousSelectionCompatibleIgnoringReleasePackage =
                PreviousSelectionData.IsDetectedHISystemCompatibleIgnoringReleasePackage.Left &&
                PreviousSelectionData.IsDetectedHISystemCompatibleIgnoringReleasePackage.Right &&
                !ConnectInfo.HasConflict(ConnectConflictType.NotCompatibleHardwareSerialNumber, ConnectConflictType.InstrumentFittingLevelMisalignment)
                || PreviousSelectionData.IsNewClientScenario;

            Header = stringResolver.GetString(isPreviousSelectionCompatibleIgnoringReleasePackage
                ? "String.ConnectDetect.SelectSettings.Header.Compatible"
                : "String.ConnectDetect.SelectSettings.Header.Incompatible");

            // The settings header is appended after a single space.
            Header = Header + " " + stringResolver.GetString("String.ConnectDetect.SelectSettings.SettingsHeader");

            Title = stringResolver.GetString(isPreviousSelectionCompatibleIgnoringReleasePackage
                ? TitleCompatibleKey
                : TitleIncompatibleKey);
        }

        /// <summary>
        /// Usage is logged first. The Transfer Settings selection is logged when any side chose it.
        /// Then continueCallback runs, followed by ConfirmCallback with the per-side selection.
        /// </summary>
        private void ExecuteContinue()
        {
            this.Log().Debug(nameof(ExecuteContinue));
            detectConnectUsageLogger.LogButtonClicked(ContinueCommand.Id);
            if (ConnectInfo.StrictSides().Any(side => SelectedSettings.Value(side) == SettingSelection.TransferSettings))
            {
                var activeSession = temporarySessionManager.Value.GetFirstActiveSession(TemporarySessionOwner.CommonOwners.TransferSettingsSourceCandidate);
                transferSettingsUsageLogger.Value.LogTransferSettingsAvailabilityInConflictResolution(activeSession, fittingSupport.Value.SessionId, TransferSettingsAvailabilityInConflictResolution.Selected);
            }

            continueCallback();
            ConfirmCallback(SelectedSettings);
        }

        /// <summary>
        /// Iterates every StrictSide value, including unconnected sides, whose null InstrumentData
        /// is skipped. A password-protected side blocks Continue only when Instrument is selected
        /// and the password is not known to be correct. Example: the left side is protected, its
        /// password is unverified and Last Session is selected there, so Continue stays allowed.
        /// </summary>
        private bool CanExecuteContinue()
        {
            // If Password protected and no Password determined, you can't proceed. Currently, there is no known legit scenario for single-sided PP.
            foreach (StrictSide side in Enum.GetValues(typeof(StrictSide)))
            {
                if (Data.Value(side).InstrumentData?.IsPasswordProtected ?? false)
                {
                    if (Data.Value(side).InstrumentData?.IsPasswordCorrect != true
                        && SelectedSettings.Value(side) == SettingSelection.Instrument)
                    {
                        return false;
                    }
                }

                // Demo counter is correlated with device itself, thus we should disable proceeding if selected device has exceeded limit
                // when opposing device has not (aka BAD transfering settings).
                var instrumentData = Data.Value(side).InstrumentData;

                // A side whose demo counter has exceeded its single-side limit blocks Continue
                // whatever settings source is selected.
                if (instrumentData != null &&
                    demoFlexSupport.Value.HasDemoCounterExceededMaxLimitSingleSide(instrumentData.DetectInfo, side))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Exposes the same collection that AddCommands filled, including ContinueCommand.
        /// </summary>
        UICollection<IUICommand> IOneWindowStepViewModel.Commands => Commands;
    }
    #endregion
}
