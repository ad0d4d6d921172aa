/*
 * Drives the save-settings dialog that ends a fitting session: it lets the user choose to save to
 * the database, to the hearing instruments and into battery protection mode, then disconnects and
 * saves. Configure must run before Initialize, which closes at once with false if the disconnect
 * guard reports a lost connection; otherwise it loads the client name, session summary and option
 * defaults and blocks navigation elements. OK locks office events in quit modes, publishes
 * session-end details and asks the guard to disconnect; OnDisconnectCompleted then saves, and
 * closing finishes either at once or when SessionSavedEvent arrives. The saveInProgress flag
 * disables both commands and freezes option refreshes during that flow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.FeedbackIndicatorManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
// using Galmeria.Phoenix.Core;
// using Galmeria.Phoenix.CoreContracts;

namespace Galmeria.Phoenix.GenieViews.SaveSettings
{
    [Export(typeof(SaveSettingsViewModel), IsSingleton = false)]
    public class SaveSettingsViewModel : PhoenixViewModelBase, ILoggable
    {
        private readonly System.Lazy<IBatteryManager> batteryManager;
        private readonly System.Lazy<IOfficeClientManager> officeClientManager;
        private readonly System.Lazy<ISessionManager> fittingSessionManager;
        private readonly System.Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        private readonly System.Lazy<IOfficeIntegrationModule> officeIntegrationModule;
        private readonly System.Lazy<IFeedbackIndicatorManager> feedbackIndicatorManager;
        private readonly System.Lazy<IUsageLogger> usageLogger;
        private readonly System.Lazy<IFittingSupport> fittingSupport;
        private readonly System.Lazy<ISelectionSupport> selectionSupport;
        private readonly System.Lazy<ITransferSettingsReportDataCollector> transferSettingsReportDataCollector;
        private readonly System.Lazy<IPreferenceManager> preferenceManager;
        private readonly System.Lazy<IEventAggregator> eventAggregator;
        private readonly System.Lazy<INavigationManager> navigationManager;
        /// <summary>
        /// ExecuteOk blocks these office events in quit modes, and OnDisconnectCompleted unblocks
        /// the same set after a failed disconnect, so both calls must share this array.
        /// </summary>
        private readonly Galmeria.Phoenix.Application.ApplicationCore.NoahEventType[] officeEventsToBlockWhenQuiting = new[]
        {
            Galmeria.Phoenix.Application.ApplicationCore.NoahEventType.Quit,
            Galmeria.Phoenix.Application.ApplicationCore.NoahEventType.Open,
            Galmeria.Phoenix.Application.ApplicationCore.NoahEventType.Create
        };
        /// <summary>
        /// These elements are blocked in Initialize and released in CleanupAfterClosing under
        /// NavigationManagerContext; the pair must use the same array and context to balance.
        /// </summary>
        private readonly string[] blockedElements = { "DeviceMonitor", "Menu", "Hamburger" };
        private SaveSettingsMode mode;
        /// <summary>
        /// Set in RunDisconnectAndSaveIfNeeded and cleared only in FinishClosing; while true, OK
        /// and Cancel cannot execute, the IsSaveInProgress condition holds and connected-side
        /// changes are ignored.
        /// </summary>
        private bool saveInProgress;
        /// <summary>
        /// Null until Initialize loads it; it is reloaded whenever connected sides change outside a
        /// save, and every side and revert check reads it.
        /// </summary>
        private SessionSummary sessionSummary;
        private bool isStandalone;
        private DisconnectGuard disconnectGuard;
        /// <summary>
        /// Receives false on cancel, lost connection or failed disconnect, and the save success
        /// when CloseDialog runs.
        /// </summary>
        private System.Action<bool?> closeCallback;
        private PowerManagementMode powerManagementMode;
        private const string NavigationManagerContext = "SaveSettingsViewModel";
        private const string LoggerName = "Galmeria.Phoenix.GenieViews.SaveSettings.SaveSettingsViewModel";
        private readonly System.Lazy<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<global::Galmeria.Phoenix.GenieViews.SaveSettings.SaveSettingsViewModel>> logging;
        /// <summary>
        /// Null when the optional logging import was not supplied.
        /// </summary>
        public Galmeria.Phoenix.ApplicationService.LoggingService.ILogging Logging => logging?.Value;

        [ImportingConstructor]
        public SaveSettingsViewModel(
            System.Lazy<IBatteryManager> batteryManager,
            System.Lazy<IOfficeClientManager> officeClientManager,
            System.Lazy<ISessionManager> fittingSessionManager,
            System.Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            System.Lazy<IOfficeIntegrationModule> officeIntegrationModule,
            System.Lazy<IFeedbackIndicatorManager> feedbackIndicatorManager,
            System.Lazy<IUsageLogger> usageLogger,
            System.Lazy<IFittingSupport> fittingSupport,
            System.Lazy<ISelectionSupport> selectionSupport,
            System.Lazy<ITransferSettingsReportDataCollector> transferSettingsReportDataCollector,
            System.Lazy<IPreferenceManager> preferenceManager,
            System.Lazy<IEventAggregator> eventAggregator,
            System.Lazy<INavigationManager> navigationManager,
            IViewModelSupport viewModelSupport,
            [Instance(IsOptional = true)] System.Lazy<Galmeria.Phoenix.ApplicationService.LoggingService.ILogging<global::Galmeria.Phoenix.GenieViews.SaveSettings.SaveSettingsViewModel>> logging = null)
            : base(viewModelSupport)
        {
            this.batteryManager = batteryManager;
            this.officeClientManager = officeClientManager;
            this.fittingSessionManager = fittingSessionManager;
            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.officeIntegrationModule = officeIntegrationModule;
            this.feedbackIndicatorManager = feedbackIndicatorManager;
            this.usageLogger = usageLogger;
            this.fittingSupport = fittingSupport;
            this.selectionSupport = selectionSupport;
            this.transferSettingsReportDataCollector = transferSettingsReportDataCollector;
            this.preferenceManager = preferenceManager;
            this.eventAggregator = eventAggregator;
            this.navigationManager = navigationManager;
            this.logging = logging;
        }

        public bool IsRemoteAssistanceVisitStarted => remoteAssistanceStatus.Value.IsVisitStarted;
        public bool IsGenieNewFrontEndEnabled => IsFeatureEnabled(FeatureName.GenieNewFrontEnd);
        public bool ShowLeavingFittingForSelectedClientWarning { get { return GetBackingValue<bool>(); } private set { SetBackingValue(value); } }
        public bool ShowNoInstrumentsConnectedWarning { get { return GetBackingValue<bool>(); } private set { SetBackingValue(value); } }
        public string ClientName { get; private set; }

        public bool CanChangeSaveInHearingInstruments { get { return GetBackingValue<bool>(); } private set { SetBackingValue(value); } }
        public bool SaveInHearingInstruments { get { return GetBackingValue<bool>(); } set { SetBackingValue(value); } }
        public ICommand CancelCommand { get; private set; }
        public bool SaveInDatabase { get { return GetBackingValue<bool>(); } set { SetBackingValue(value); } }
        public string SaveInHearingInstrumentsContent { get { return GetBackingValue<string>(); } set { SetBackingValue(value); } }
        /// <summary>
        /// The database label depends on isStandalone, which Initialize sets from the IsStandalone
        /// condition for the active session.
        /// </summary>
        public string SaveInDatabaseContent
        {
            get
            {
               return isStandalone ? GetLocalizedString("String.SaveSettings.SaveInStandAloneDatabase.Label")
                                            : GetLocalizedString("String.SaveSettings.SaveInNoah.Label");
            }
        }

        public bool IsBatteryProtectionModeAvailable { get; private set; }
        public bool SetInstrumentToBatteryProtectionMode { get { return GetBackingValue<bool>(); } set { SetBackingValue(value); } }
        public bool CanChangeBatteryProtectionMode { get { return GetBackingValue<bool>(); } set { SetBackingValue(value); } }
        public bool ShowStandardSaveToBatteryProtectionModeContent { get { return GetBackingValue<bool>(); } set { SetBackingValue(value); } }
        public string SetInstrumentToBatteryProtectionModeModeContent => GetLocalizedString("String.SaveSettings.SetInstrumentToBatteryProtectionMode.Label");
        public string SessionComment { get; set; }

        /// <summary>
        /// A single connected side names that side; failing that, a single available side does;
        /// otherwise the generic label is used. Example: Left and Right available but only Left
        /// connected gives the side-specific text for Left.
        /// </summary>
        private string GetSaveInHearingInstrumentsContent()
        {
            string GetSideString(StrictSide strictSide)
            {
                // The resource key is built from the enum name, so StrictSide.Left reads
                // "String.Common.SideName.Left".
                string sideString = GetLocalizedString(string.Format("String.Common.SideName.{0}", strictSide));
                return string.Format(
                    GetLocalizedString("String.SaveSettings.SaveInHearingInstrumentSide.Format(Side)"),
                    sideString);
            }

            if (ConnectedSides.Count() == 1)
            {
                return GetSideString(ConnectedSides.First());
            }

            if (SelectedSides.Count() == 1)
            {
                return GetSideString(SelectedSides.First());
            }

            return GetLocalizedString("String.SaveSettings.SaveInHearingInstruments.Label");
        }

        /// <summary>
        /// Filters the available sides by the current session summary, so it needs Initialize to
        /// have loaded sessionSummary.
        /// </summary>
        private IEnumerable<StrictSide> ConnectedSides =>
            selectionSupport.Value.AvailableSides.Where(side => sessionSummary.IsConnected.Value(side));

        private IEnumerable<StrictSide> SelectedSides =>
            selectionSupport.Value.AvailableSides;

        private bool IsAnySideConnected
        {
            get
            {
                return sessionSummary.IsConnected.Right || sessionSummary.IsConnected.Left;
            }
        }

        /// <summary>
        /// Must be called before Initialize, which uses disconnectGuard without a null check and
        /// reads mode and powerManagementMode.
        /// </summary>
        internal void Configure(
            SaveSettingsMode modeParameter,
            Action<bool?> closeCallbackParameter,
            PowerManagementMode powerManagementModeParameter,
            DisconnectGuard disconnectGuard)
        {
            mode = modeParameter;
            closeCallback = closeCallbackParameter;
            powerManagementMode = powerManagementModeParameter;
            this.disconnectGuard = disconnectGuard;
        }

        public override void Initialize()
        {
            base.Initialize();

            // A lost connection closes the dialog before the summary is loaded or navigation is
            // blocked, leaving the rest of the state unset.
            if (disconnectGuard.CheckIfConnectionLostDetected())
            {
                DialogResult = false;
                closeCallback?.Invoke(DialogResult);
                return;
            }

            // The leaving-client warning is shown in every mode except Office.
            ShowLeavingFittingForSelectedClientWarning = mode != SaveSettingsMode.Office;
            OfficeClientSummary clientSummary = officeClientManager.Value.LoadClientSummary(fittingSupport.Value.ClientId);
            string tempLocalizedString = GetLocalizedString("String.SaveSettings.ClientName.Format(FirstName.LastName)");
            // Formatting uses the current UI culture, with the first name as argument 0 and the
            // last name as argument 1 of the localized template.
            ClientName = string.Format(Thread.CurrentThread.CurrentUICulture, tempLocalizedString, clientSummary.FirstName, clientSummary.LastName);
            sessionSummary = fittingSessionManager.Value.GetSessionSummary(ActiveFittingSessionId);

            // SetupBatteryProtectionMode must run first because UpdateSaveInInstruments reads
            // IsBatteryProtectionModeAvailable; both need the summary loaded just above.
            SetupBatteryProtectionMode();
            UpdateSaveInInstruments();
            // Saving to the database is preselected on every initialization, whatever the mode.
            SaveInDatabase = true;

            isStandalone = EvaluateCondition("IsStandalone", ActiveFittingSessionId);

            navigationManager.Value.BlockElements(blockedElements, NavigationManagerContext);
        }

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();
            navigationManager.Value.ReleaseElements(blockedElements, NavigationManagerContext);
        }

        private void UpdateSaveInInstruments()
        {
            // The no-instruments warning appears exactly when neither side is connected.
            ShowNoInstrumentsConnectedWarning = !IsAnySideConnected;

            // The instrument choice is editable only with a connected side and at least one
            // revertible side; a null revertible list counts as none, leaving the option fixed at
            // its default.
            bool hasAnyRevertible = IsAnySideConnected &&
                sessionSummary.InstrumentSettingsRevertableSides?.Any() == true;
            CanChangeSaveInHearingInstruments = hasAnyRevertible;
            // Saving into instruments defaults to on whenever any side is connected, so with
            // nothing connected it is off and locked.
            SaveInHearingInstruments = IsAnySideConnected;

            // Any side reporting charging counts as USB powered.
            bool usbPowered = batteryManager.Value.IsBatteryCharging(ActiveFittingSessionId)
                .Any(isCharging => isCharging);

            // Example: protection available, Left connected, no side charging gives true; plugging
            // in one side makes it false.
            CanChangeBatteryProtectionMode =
                IsBatteryProtectionModeAvailable &&
                IsAnySideConnected &&
                !usbPowered;

            SaveInHearingInstrumentsContent = GetSaveInHearingInstrumentsContent();
        }

        protected override void AddCommands()
        {
            base.AddCommands();
            // The OK label is chosen when commands are added, so it shows end-session text only if
            // a remote assistance visit had started by then.
            Commands.Add(new UICommand(ExecuteOk, CanExecuteOk)
            {
                Id = "Ok",
                IsPreferred = true,
                LabelKey = IsRemoteAssistanceVisitStarted ? "String.SaveAndExit.Command.EndSession.Label" : "String.Common.Command.Ok.Label"
            });

            var cancelCommand = new UICommand(ExecuteCancel, CanExecuteCancel)
            {
                Id = "Cancel",
                LabelKey = "String.Common.Command.Cancel.Label"
            };
            Commands.Add(cancelCommand);
            CancelCommand = cancelCommand;
            // Help reuses the existing OpenHelp command rather than a handler of its own, placed
            // on the left.
            var helpCommand = new UICommand((ICommand)GetCommand("OpenHelp"))
            {
                Id = "Help",
                LabelKey = "String.Common.Command.Help.Label",
                Alignment = ButtonAlignment.Left
            };
            Commands.Add(helpCommand);
        }

        protected override void RegisterConditions()
        {
            base.RegisterConditions();

            // Exposes saveInProgress to condition checks under the name IsSaveInProgress.
            RegisterCondition("IsSaveInProgress", _ => saveInProgress);
        }

        private void SetupBatteryProtectionMode()
        {
            // In Battery mode protection is forced on, and IsBatteryProtectionModeAvailable keeps
            // its default false, so UpdateSaveInInstruments makes CanChangeBatteryProtectionMode
            // false and the choice stays locked on.
            if (powerManagementMode == PowerManagementMode.Battery)
            {
                ShowStandardSaveToBatteryProtectionModeContent = true;
                SetInstrumentToBatteryProtectionMode = true;
            }
            else
            {
                // All four checks must pass: the preference condition, the stored
                // BatteryProtectionModeEnable preference, device support and no running remote
                // assistance visit; the preference is read only if the first condition holds.
                IsBatteryProtectionModeAvailable = EvaluateCondition("IsBatteryProtectionModePreferenceAvailable") &&
                                                   preferenceManager.Value.GetPreference<bool>(new PreferencePath
                                                                    {
                                                                        Category = "BatteryProtectionMode",
                                                                        Element = "BatteryProtectionModeEnable"
                                                                    }) &&
                                                   EvaluateCondition("IsBatteryProtectionModeSupported") &&
                                                   !IsRemoteAssistanceVisitStarted;

                bool usbPowered = batteryManager.Value.IsBatteryCharging(ActiveFittingSessionId)
                                                .Any(isCharging => isCharging);

                // Protection is preselected only in the same case in which UpdateSaveInInstruments
                // lets the user change it.
                if (IsBatteryProtectionModeAvailable && IsAnySideConnected && !usbPowered)
                {
                    SetInstrumentToBatteryProtectionMode = true;
                }
            }
        }

        private bool HasFeedbackIndicatorSupport()
        {
            return EvaluateCondition("IsFeedbackIndicatorAvailable");
        }

        /// <summary>
        /// Changes during a save are dropped so the chosen options stay fixed while the disconnect
        /// runs.
        /// </summary>
        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent connectedSides)
        {
            if (saveInProgress)
                return;

            sessionSummary = fittingSessionManager.Value.GetSessionSummary(ActiveFittingSessionId);
            UpdateSaveInInstruments();
        }

        /// <summary>
        /// The success reported by the session save becomes the dialog's close result.
        /// </summary>
        private void OnSessionSaved(SessionSavedEvent e)
        {
            FinishClosing(e.Success);
        }

        /// <summary>
        /// In Battery mode, USB power closes the dialog with a failed result; otherwise, when
        /// protection is available, changeability is recomputed and charging clears the selection,
        /// though unplugging does not select it again.
        /// </summary>
        private void OnBatteryChargingStateChangedEvent(BatteryChargingStateChangedEvent e)
        {
            bool usbPowered = batteryManager.Value.IsBatteryCharging(ActiveFittingSessionId)
                                                  .Any(charging => charging);

            if (powerManagementMode == PowerManagementMode.Battery)
            {
                if (usbPowered)
                {
                    // CloseDialog sets DialogResult to true even here, but the callback and
                    // ClosingSessionFinishedEvent report failure.
                    CloseDialog(false);
                }
            }
            else if (IsBatteryProtectionModeAvailable)
            {
                CanChangeBatteryProtectionMode = IsAnySideConnected && !usbPowered;

                if (usbPowered)
                {
                    SetInstrumentToBatteryProtectionMode = false;
                }
            }
        }

        /// <summary>
        /// Completion handler handed to the disconnect guard; result tells whether the disconnect
        /// succeeded.
        /// </summary>
        private void OnDisconnectCompleted(bool result)
        {
            if (result)
            {
                SaveIfNeeded();
                this.Log().LogMessage(LoggerName, Level.Information, "Saving done");

                // Closing waits for SessionSavedEvent unless SaveIfNeeded ran no save and closed
                // already; OnSessionSaved then closes with the save result.
                if (SaveInDatabase)
                {
                    //FinishClosing() will be called when SessionSavedEvent is received
                    return;
                }

                FinishClosing(true);
                return;
            }

            // A failed disconnect closes with false without publishing ClosingSessionFinishedEvent
            // and without clearing saveInProgress.
            DialogResult = false;
            closeCallback?.Invoke(DialogResult);

            // Only quit modes blocked office events in ExecuteOk, so only they unblock them.
            if (IsQuitMode)
            {
                // Unblock office to be able to quit again when retrying
                PublishEvent(new NoahOfficeLockableEvent
                {
                    NoahEventAction = NoahEventAction.Unblock,
                    EventFilter = officeEventsToBlockWhenQuiting
                });
            }
        }

        /// <summary>
        /// Clears the busy flag before closing so the commands and conditions read idle afterwards.
        /// </summary>
        private void FinishClosing(bool sessionSavedSuccess)
        {
            saveInProgress = false;
            CloseDialog(sessionSavedSuccess);
        }

        /// <summary>
        /// When SaveInDatabase is false nothing happens here, and OnDisconnectCompleted closes with
        /// true right after.
        /// </summary>
        private void SaveIfNeeded()
        {
            // An empty session is never written and closes at once; if the save command cannot
            // run, no SessionSavedEvent arrives, so the dialog closes with a failed result.
            if (SaveInDatabase && !sessionSummary.IsEmpty)
            {
                var saveCommand = GetCommand("SaveFittingSession");
                if (saveCommand?.CanExecute(null) == true)
                {
                    // The session comment is passed as the save command's parameter.
                    saveCommand.Execute(SessionComment);
                }
                else
                {
                    FinishClosing(false);
                }
            }
            else if (SaveInDatabase)
            {
                FinishClosing(true);
            }
        }

        private void RunDisconnectAndSaveIfNeeded(bool revert, bool flushData)
        {
            // Set before anything is published so the commands disable and side changes are
            // ignored for the whole flow.
            saveInProgress = true;

            PublishEvent(new ClosingSessionStartedEvent());

            SaveSettingsModule.UsageLoggingFeedbackIndicator(usageLogger.Value);

            // Each chosen option adds a flag: both checked gives Database|Instrument, neither
            // gives the enum's default value.
            SessionSavingRequestTargets sessionSavingRequestTarget =
                (SaveInDatabase ? SessionSavingRequestTargets.Database : default(SessionSavingRequestTargets)) |
                (SaveInHearingInstruments ? SessionSavingRequestTargets.Instrument : default(SessionSavingRequestTargets));
            fittingSessionManager.Value.PublishEndSessionDetailsEvent(
                ((IProvideFittingSession)fittingSupport.Value).SessionId,
                sessionSavingRequestTarget);

            usageLogger.Value.LogSessionEnded();

            // The guard gets the revert flag, whether the mode is Office or PowerOff, the flush
            // flag and the battery protection choice, and reports back through
            // OnDisconnectCompleted.
            disconnectGuard.Disconnect(
                revert,
                mode == SaveSettingsMode.Office,
                mode == SaveSettingsMode.PowerOff,
                flushData,
                SetInstrumentToBatteryProtectionMode,
                OnDisconnectCompleted);
        }

        #region OK command

        private bool CanExecuteOk()
        {
            return !saveInProgress;
        }

        private void ExecuteOk()
        {
            this.Log().LogMessage(LoggerName, Level.Information, "Saving...");

            if (IsQuitMode)
            {
                // Block noah commands until we have saved and disconnected.
                PublishEvent(new NoahOfficeLockableEvent
                {
                    NoahEventAction = NoahEventAction.Block,
                    EventFilter = officeEventsToBlockWhenQuiting
                });
            }

            // Feedback measurement is stopped and transfer-report resources are freed before the
            // disconnect starts.
            StopFeedbackIndicatorForConnectedSides();
            transferSettingsReportDataCollector.Value.FreeResourcesKeptToEnableTransferSettingsReportGeneration(((IProvideFittingSession)fittingSupport.Value).SessionId);

            // Declining to save into instruments while some side is revertible requests a revert;
            // for example, unchecked with Left revertible gives revert true. Data is never flushed
            // from this command.
            if (SaveInHearingInstruments == false && sessionSummary.InstrumentSettingsRevertableSides?.Any() == true)
            {
                RunDisconnectAndSaveIfNeeded(true, false);
                return;
            }

            RunDisconnectAndSaveIfNeeded(false, false);
        }

        private void StopFeedbackIndicatorForConnectedSides()
        {
            if (HasFeedbackIndicatorSupport())
            {
                // Both sides are checked explicitly, stopping measurement only on sides the
                // summary marks connected.
                foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
                {
                    if (sessionSummary.IsConnected.Value(side))
                    {
                        feedbackIndicatorManager.Value.StopRiskMeasurement(ActiveFittingSessionId, side);
                    }
                }
            }
        }

        /// <summary>
        /// DialogResult is always true on this path; the real outcome goes to the callback and to
        /// ClosingSessionFinishedEvent.
        /// </summary>
        private void CloseDialog(bool sessionSavedSuccess)
        {
            DialogResult = true;
            closeCallback?.Invoke(sessionSavedSuccess);

            if (mode == SaveSettingsMode.Office)
            {
                // give back the control to Noah
                officeIntegrationModule.Value.ReplyShouldDisconnect(true);
            }

            PublishEvent(new ClosingSessionFinishedEvent { Result = sessionSavedSuccess ? ClosingSessionFinishedResult.Success : ClosingSessionFinishedResult.CancelledOrFailure });
        }

        #endregion OK command

        #region Cancel command

        private bool CanExecuteCancel()
        {
            return !saveInProgress;
        }

        /// <summary>
        /// Cancelling closes with false, then GuardUtils resets the office or power-off disconnect
        /// state according to the mode.
        /// </summary>
        private void ExecuteCancel()
        {
            this.Log().LogMessage(LoggerName, Level.Information, "Cancelling save...");

            DialogResult = false;
            closeCallback?.Invoke(DialogResult);

            // reset office state
            GuardUtils.CancelDisconnect(
                eventAggregator,
                officeIntegrationModule,
                mode == SaveSettingsMode.Office,
                mode == SaveSettingsMode.PowerOff);

            this.Log().LogMessage(LoggerName, Level.Information, "Cancelling save done");
        }

        #endregion Cancel Command

        /// <summary>
        /// Office and PowerOff are the quit modes that lock and unlock office events.
        /// </summary>
        private bool IsQuitMode => mode == SaveSettingsMode.Office || mode == SaveSettingsMode.PowerOff;

        /// <summary>
        /// Each subscription here has a matching unsubscription below; a handler added to one list
        /// must be added to both.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            SubscribeToEvent<SessionSavedEvent>(OnSessionSaved);
            SubscribeToEvent<BatteryChargingStateChangedEvent>(OnBatteryChargingStateChangedEvent);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
            UnsubscribeFromEvent<SessionSavedEvent>(OnSessionSaved);
            UnsubscribeFromEvent<BatteryChargingStateChangedEvent>(OnBatteryChargingStateChangedEvent);
        }

        /// <summary>
        /// The help topic is fixed and does not depend on mode or power management mode.
        /// </summary>
        public override string HelpId { get; } = HelpIdBeforeQuit;

        private const string HelpIdBeforeQuit = "Help.25_EndFitting_SaveSession";

        public override string Title
        {
            get
            {
                // Battery mode has its own title; Program and any other value share the standard
                // save title.
                switch (powerManagementMode)
                {
                    case PowerManagementMode.Program:
                        return GetLocalizedString("String.SaveSettings.Title");
                    case PowerManagementMode.Battery:
                        return GetLocalizedString("String.SaveSettings.BatteryProtectionMode.Title");
                    default:
                        return GetLocalizedString("String.SaveSettings.Title");
                }
            }
        }
    }
}
