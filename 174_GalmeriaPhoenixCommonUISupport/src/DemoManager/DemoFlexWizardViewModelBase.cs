/*
 * Drives a three-step wizard (GetReady, Update, Finish) that moves the detected left and right
 * instruments to the firmware package of a chosen price point, building on the firmware-upgrade
 * base view model. Initialize chooses one of two entry paths. The normal path receives a target
 * price point; the forced path receives instrument keys with serial numbers and asks the demo
 * support for the available packages. Download results come back through the PricePointApplied and
 * PricePointAvailabilityChanged events, which set per-side UpgradeAvailable flags, HiStatus labels
 * and a cache of applied side/model pairs. Base-class callbacks for detection, progress, success
 * and error then update the progress fields, reconnection status and step, and NotifyUi re-raises
 * the computed properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
// using Phoenix.Framework;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DemoFlex;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.CommonUI;
// using Galmeria.Phoenix.CommonUI.ConnectDetectService;
using Galmeria.Phoenix.CommonUI.FirmwareUpgrade;
using Galmeria.Phoenix.CommonUI.NotificationCenter;
// using Galmeria.Phoenix.CommonUI.NotificationCenter.Constants;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade;
using Galmeria.Phoenix.CommonUI.Support.HiFirmwareUpgrade;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings;
// using Galmeria.Phoenix.SideableExtensionsCommonUI;
using UpgradeError = Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.UpgradeError;

namespace Galmeria.Phoenix.CommonUI.Support.DemoManager
{
    /// <summary>
    /// The demo flex wizard logic for managing steps state status etc.
    /// The view and viewmodel implementation are left to their inherited pairs.
    /// </summary>
    public abstract class DemoFlexWizardViewModelBase : HiFirmwareUpgradeViewModelBase
    {
        /// <summary>
        /// Each Lazy service is resolved on its first .Value access. demoFlexSupport supplies the
        /// cached price points and the package requests, and raises the two events this class
        /// handles.
        /// </summary>
        private readonly Lazy<IDemoFlexSupport> demoFlexSupport;
        private readonly Lazy<IInstrumentNameProvider> instrumentNameProvider;
        private readonly Lazy<ITaskService> taskService;
        private readonly Lazy<ISortingService> sortingService;
        private readonly Lazy<ISessionManager> sessionManager;
        private readonly Lazy<IUsageLoggingCommon> usageLogging;
        private readonly Lazy<ITransferSettingsSourceSessionManager> transferSettingsSourceManager;
        /// <summary>
        /// Snapshot of DetectedInstruments taken by StorePreviouslyDetectedInstruments, and only
        /// while on the Update step after a failure. It stays null until then. It gates serial
        /// comparisons, the retry filter in FilterFailedInstruments, and which sides may change
        /// connection state during Update.
        /// </summary>
        private IEnumerable<HiFirmwareInformationData> previouslyDetectedInstruments;
        /// <summary>
        /// Protected so that derived wizards can log their own performance events through the same
        /// service.
        /// </summary>
        protected readonly Lazy<IPerformanceEventLogging> PerformanceLogging;
        private readonly Lazy<INotificationService> notificationService;
        private readonly Lazy<INotificationTokensProvider> notificationTokensProvider;

        /// <summary>
        /// Stores the services and creates every per-side container before Initialize runs, so that
        /// bindings and TroubleshootData never meet a null container.
        /// </summary>
        protected DemoFlexWizardViewModelBase(
            Lazy<IDemoFlexSupport> demoFlexSupport,
            Lazy<IInstrumentNameProvider> instrumentNameProvider,
            Lazy<IInstrumentFirmwareUpgradeSupport> instrumentFirmwareUpgradeSupport,
            Lazy<IViewController> viewController,
            Lazy<IStatusMessagesBuilder> statusMessagesBuilder,
            Lazy<ICommunicationDevicesProvider> communicationDevicesProvider,
            HiFirmwareInformationData.Factory hiFirmwareInformationDataFactory,
            Lazy<IFirmwareUpgradeSupport> firmwareUpgradeSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ITaskService> taskService,
            Lazy<ISortingService> sortingService,
            IViewModelSupport viewModelSupport,
            Lazy<ISessionManager> sessionManager,
            Lazy<IUsageLoggingCommon> usageLogging,
            Lazy<IConnectManager> connectManager,
            Lazy<IPerformanceEventLogging> performanceLogging,
            Lazy<INotificationService> notificationService,
            Lazy<INotificationTokensProvider> notificationTokensProvider,
            Lazy<ISmartSpeakerModuleEventHandler> smartSpeakerModuleEventHandler,
            Lazy<ITransferSettingsSourceSessionManager> transferSettingsSourceManager,
            Lazy<BusinessLogic.IndicatorDemonstrationManager.ISpokenNotificationDduPackageManager>
                spokenNotificationDduPackageManager,
            Lazy<ITimerProvider> timerProvider,
            ITelririaProgrammerManager telririaProgrammerManager,
            ILogging logging = null)
            : base(viewModelSupport, viewController, statusMessagesBuilder, communicationDevicesProvider,
                hiFirmwareInformationDataFactory, instrumentFirmwareUpgradeSupport, firmwareUpgradeSupport,
                selectionSupport, smartSpeakerModuleEventHandler, spokenNotificationDduPackageManager, timerProvider,
                telririaProgrammerManager, usageLogging, connectManager, logging)
        {
            this.demoFlexSupport = demoFlexSupport;
            this.instrumentNameProvider = instrumentNameProvider;
            this.taskService = taskService;
            this.sortingService = sortingService;
            this.sessionManager = sessionManager;
            this.usageLogging = usageLogging;
            this.PerformanceLogging = performanceLogging;
            this.notificationService = notificationService;
            this.notificationTokensProvider = notificationTokensProvider;
            this.transferSettingsSourceManager = transferSettingsSourceManager;
            // Both sides get a UIDataItem up front because the UpdateHiStatusIf* methods write
            // LabelKey, GraphicKey and DescriptionKey into the existing item instead of replacing
            // it.
            this.HiStatus = new ObservableSideable<UIDataItem>
            {
                Left = new UIDataItem(),
                Right = new UIDataItem()
            };
            this.HiUpgradeProgress = new ObservableSideable<Int32>();
            this.HiProgressHeader = new ObservableSideable<String>();
            this.HiProgressAdditionalInfo = new ObservableSideable<String>();
            this.HiProgressText = new ObservableSideable<String>();
            this.HiProgressSeverity = new ObservableSideable<Severity?>();
            this.AvailablePricePointsCommands = new List<UICommand>();
            this.IsDemoFlexInstrument = new Sideable<Boolean?>();
            // TroubleshootData reads the additional-info text and the detected instrument through
            // these delegates, so it sees the values current when it builds a tip. The ?. returns
            // null while DetectedInstruments is not set.
            this.TroubleshootData = new DemoFlexWizardTroubleshootData(viewModelSupport,
                side => HiProgressAdditionalInfo[side],
                side => DetectedInstruments?[side]);
            this.IsInUpdateProgress = new Sideable<Boolean>();
            this.ReconnectionStatus = new ObservableSideable<ReconnectionStatus?>();
        }

        /// <summary>
        /// The "downloading data" status appears only if a side is still updating packages after
        /// this delay. A package that arrives sooner cancels the side's token, and the status is
        /// never shown.
        /// </summary>
        private readonly TimeSpan delayToDisplayDownloadingData = TimeSpan.FromMilliseconds(1000);

        /// <summary>
        /// One token source per side for the delayed downloading status.
        /// UpdateHiStatusToDownloadingAfterDelay recreates them, and OnPricePointApplied cancels
        /// the one for the side whose result arrived.
        /// </summary>
        private readonly Sideable<CancellationTokenSource> downloadingDataStatusTokens =
            new Sideable<CancellationTokenSource>();

        /// <summary>
        /// Side/internal-model pairs whose package was applied successfully.
        /// IsSelectedPricePointPackageInCache checks it so that reselecting a model already
        /// downloaded for every demo side skips the server request. Nothing in this class removes
        /// entries.
        /// </summary>
        private readonly HashSet<(StrictSide Side, string InternalInstrumentModel)> appliedPricePointsCache =
            new HashSet<(StrictSide Side, string InternalInstrumentModel)>();

        /// <summary>
        /// Keeps the first instrument seen on each side; UpdateInstrumentsSource replaces it only
        /// with a detection that has the same serial.
        /// </summary>
        private readonly ObservableSideable<HiFirmwareInformationData> instrumentsSource =
            new ObservableSideable<HiFirmwareInformationData>();

        /// <summary>
        /// availablePricePoints is filled from the demo support cache and, in the mixed case,
        /// narrowed by GetAvailablePricePoints. selectedPricePoint stays null until
        /// SetSelectedPricePoint finds a matching model.
        /// </summary>
        protected PricePointDetails[] availablePricePoints;
        protected PricePointDetails selectedPricePoint;

        protected const string NonDemoHiToolTipKey =
            "String.DemoManager.Wizard.NonDemoInstrument.UpdateNotPossibleToolTip";

        /// <summary>
        /// Resource keys that the UpdateHiStatusIf* methods write into HiStatus. They are protected
        /// so that overriding methods can reuse them.
        /// </summary>
        protected const string downloadingDataKey = "String.DemoManager.Wizard.DownloadingData";
        protected const string updateAvailableKey = "String.FirmwareUpgrade.UpdateAvailable";
        protected const string upToDateKey = "String.FirmwareUpgrade.UpToDate";
        protected const string nonDemoInstrumentKey = "String.DemoManager.Wizard.NonDemoInstrument";
        protected const string serverErrorKey = "String.DemoManager.Wizard.DownloadFailed";
        protected const string serverErrorDataKey = "ContentControl.DemoFlexWizard.DownloadFailed";

        public List<UICommand> AvailablePricePointsCommands
        {
            get => GetBackingValue<List<UICommand>>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// The setter acts only when the value really changes; assigning the same command again
        /// returns at once.
        /// </summary>
        public IUICommand SelectedPricePointCommand
        {
            get => GetBackingValue<IUICommand>();
            set
            {
                if (!SetBackingValue(value))
                {
                    return;
                }

                // Executing the command runs ExecutePricePointAvailableSubCommand for its price
                // point, so picking an item in the UI selects it and starts package retrieval.
                // When the captured details are the same reference as selectedPricePoint, the
                // sub-command returns immediately.
                value?.Execute(null);
                RaisePropertyChanged(nameof(TargetFirmwareVersion));
            }
        }

        /// <summary>
        /// True on a side while a package download for a detected demo instrument is pending.
        /// CanUpdate requires every side to be false.
        /// </summary>
        public Sideable<Boolean> UpdatingPackages
        {
            get => GetBackingValue<Sideable<Boolean>>();
            private set => SetBackingValue(value);
        }

        public IUICommand CancelCommand { get; private set; }
        public IUICommand RetryServerCommand { get; private set; }

        /// <summary>
        /// Per-instrument HI status, for the UI. Determines what the sides show in the upper part of DemoHIWizard.
        /// </summary>
        public ObservableSideable<UIDataItem> HiStatus { get; }

        /// <summary>
        /// Empty string until a price point is selected. It is re-raised when the selected command
        /// changes.
        /// </summary>
        public String TargetFirmwareVersion => this.selectedPricePoint?.SoftwareRevisionString ?? String.Empty;
        public ObservableSideable<Int32> HiUpgradeProgress { get; }
        public ObservableSideable<String> HiProgressHeader { get; }
        public ObservableSideable<String> HiProgressAdditionalInfo { get; }
        public Sideable<Boolean> IsInUpdateProgress
        {
            get => GetBackingValue<Sideable<Boolean>>();
            set => SetBackingValue(value);
        }
        public ObservableSideable<String> HiProgressText { get; }
        public ObservableSideable<Severity?> HiProgressSeverity { get; }

        public ObservableSideable<ReconnectionStatus?> ReconnectionStatus
        {
            get => GetBackingValue<ObservableSideable<ReconnectionStatus?>>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// The setter calls UpdateWizardStep even when the value is unchanged, so derived classes
        /// refresh their step view on every assignment.
        /// </summary>
        public DemoFlexWizardStep CurrentStep
        {
            get => GetBackingValue<DemoFlexWizardStep>();
            set
            {
                SetBackingValue(value);
                UpdateWizardStep();
            }
        }

        /// <summary>
        /// Gets a class with all the available data to build a troubleshoot revert tip.
        /// </summary>
        public DemoFlexWizardTroubleshootData TroubleshootData
        {
            get => GetBackingValue<DemoFlexWizardTroubleshootData>();
            private set => SetBackingValue(value);
        }

        public String FooterText
        {
            get => GetBackingValue<String>();
            private set => SetBackingValue(value);
        }

        public Sideable<Boolean?> IsDemoFlexInstrument
        {
            get => GetBackingValue<Sideable<Boolean?>>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Hidden on Finish. On Update it is hidden when troubleshoot suggestions exist, an upgrade
        /// is running, or detection has ended without finding every earlier instrument.
        /// DetectedAllPreviousInstruments returns false when there is no snapshot, so on Update
        /// with no snapshot and detection idle the separator is hidden.
        /// </summary>
        public Boolean SeparatorVisible =>
            !(CurrentStep == DemoFlexWizardStep.Finish ||
              (CurrentStep == DemoFlexWizardStep.Update &&
               (TroubleshootData.Suggestions.Count > 0 || IsUpgrading || (!IsDetecting && !DetectedAllPreviousInstruments()))));
        /// <summary>
        /// Looks up the active session summary on every read; nothing is cached.
        /// </summary>
        public Boolean HasUserSettings => this.sessionManager.Value.GetSessionSummary(this.ActiveFittingSessionId).FittingMode == FittingMode.User;
        public Boolean AreAllInstrumentsRechargeable => DetectedInstruments.All(x => x.BatteryData.IsRechargeable);
        /// <summary>
        /// The property pattern is false for a null instrument and for null BatteryData, so either
        /// one counts as not charging.
        /// </summary>
        public Boolean AllDetectedInstrumentsAreCharging => DetectedInstruments.All(instr => instr is { BatteryData.IsBatteryCharging: true });

        /// <summary>
        /// Gets or sets the result of the last package request to the server.
        /// </summary>
        public PackageRequestResult ServerCommunicationResult
        {
            get => GetBackingValue<PackageRequestResult>();
            set
            {
                SetBackingValue(value);
                RaisePropertyChanged(nameof(HasServerError));
            }
        }

        /// <summary>
        /// Same test as IsAvailableRetryServer. The ServerCommunicationResult setter raises the
        /// change for it.
        /// </summary>
        public bool HasServerError
            => ServerCommunicationResult == PackageRequestResult.NoInternet ||
               ServerCommunicationResult == PackageRequestResult.DataCorruption;

        /// <summary>
        /// Maps each of the three steps to its own help topic; any other step value gets the
        /// general topic.
        /// </summary>
        public override String HelpId
        {
            get
            {
                switch (this.CurrentStep)
                {
                    case DemoFlexWizardStep.GetReady:
                        return "Help.90A_DemoFlex_Wizard_GetReady";
                    case DemoFlexWizardStep.Update:
                        return "Help.90B_DemoFlex_Wizard_Update";
                    case DemoFlexWizardStep.Finish:
                        return "Help.90C_DemoFlex_Wizard_Finish";
                    default:
                        return "Help.9_DemoFlex";
                }
            }
        }

        protected abstract void ExecuteCancel();

        protected abstract void UpdateWizardStep();
        protected abstract void HandleNotificationsIfBatteryIsTooLowForUpdate();

        /// <summary>
        /// True only in the forced scenario when every side's demo flag is known (non-null) and at
        /// least one of them is false. Example: Left true, Right false gives true; Left true, Right
        /// null gives false. RetrieveUpdatePackage then expects exactly one demo side.
        /// </summary>
        private bool IsMixedCaseScenario => IsForcedScenario && IsDemoFlexInstrument.Any(x => x == false) && IsDemoFlexInstrument.All(x => x != null);

        /// <summary>
        /// Cleanup order is: base cleanup, then cancelling outstanding cloud requests and disposing
        /// the delay tokens, then closing the notifications, and finally publishing the unlock and
        /// a state refresh.
        /// </summary>
        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();
            OnDialogHostClosed();
            this.demoFlexSupport.Value.CancelAllCloudRequests();
            // The disposed sources are not recreated unless UpdateHiStatusToDownloadingAfterDelay
            // runs again.
            DisposeDownloadingDataStatusTokens();
            CloseServerCommunicationNotifications();

            //Force DemoFid to check if Noah is free for rest operations after DemoHiWizard is closed
            PublishEvent(new NoahOfficeLockableEvent { NoahEventAction = NoahEventAction.Unlock });
            PublishEvent(new ApplicationStateTransitionsRefreshSuggestedEvent());
        }

        /// <summary>
        /// Returns an empty name when either the model or the style is missing, instead of looking
        /// one up with partial data.
        /// </summary>
        protected override String GetInstrumentName(String internalInstrumentModel, String style)
        {
            if (String.IsNullOrEmpty(internalInstrumentModel) || String.IsNullOrEmpty(style))
            {
                return String.Empty;
            }

            return this.instrumentNameProvider.Value.GetLocalizedInstrumentName(internalInstrumentModel, style, null,
                null);
        }

        /// <summary>
        /// state must be a PricePointDetails (normal scenario) or a Sideable&lt;InstrumentKey&gt;
        /// (forced scenario); anything else throws. The lock is published first. The step is set to
        /// GetReady and UpdatingPackages is reset before either scenario starts.
        /// </summary>
        public override void Initialize(Object state)
        {
            //Lock DemoFlex menu option - additional operations in DemoHiWizard should be unavailable until it not closed
            PublishEvent(new NoahOfficeLockableEvent { NoahEventAction = NoahEventAction.Lock });

            PerformanceLogging.Value.LogEvent("DemoFlexWizardOpened");
            // Setting CurrentStep here also runs UpdateWizardStep before any instrument data is
            // known.
            this.CurrentStep = DemoFlexWizardStep.GetReady;
            this.UpdatingPackages = new Sideable<Boolean>();

            switch (state)
            {
                case PricePointDetails targetPricePoint:
                    // On the normal path, base.Initialize runs first. The demo flags then come
                    // from the selected instruments, and only after that are the price points
                    // built.
                    base.Initialize();
                    this.IsDemoFlexInstrument = this.SelectionSupport.Value.Instruments.ToSideable
                        .Select(x => (Boolean?)x.IsDemoFlexInstrument);
                    InitializeNormalScenario(targetPricePoint);
                    // Present sides start as NotStarted and absent sides as null, so the UI can
                    // tell an absent side from one that has not reconnected yet.
                    this.ReconnectionStatus.Left = this.SelectionSupport.Value.Instruments.HasLeft ? CommonUI.Support.DemoManager.ReconnectionStatus.NotStarted : (ReconnectionStatus?)null;
                    this.ReconnectionStatus.Right = this.SelectionSupport.Value.Instruments.HasRight ? CommonUI.Support.DemoManager.ReconnectionStatus.NotStarted : (ReconnectionStatus?)null;
                    break;
                case Sideable<InstrumentKey> instruments:
                    // At least one side needs a serial number, otherwise an ArgumentException is
                    // thrown.
                    if (!instruments.Any(x => x.SerialNumber != null))
                    {
                        throw new ArgumentException("Please provide at least one serial number.");
                    }

                    // Unlike the normal path, the serials, demo flags and in-update flags are set
                    // before base.Initialize runs.
                    this.DetectedSerialNumbers = instruments.Select(x => x.SerialNumber);
                    // A side without a serial gets a null flag. That keeps IsMixedCaseScenario
                    // false and leaves the side out of GetLocalSerialNumbers.
                    this.IsDemoFlexInstrument = instruments.Select(x => x.SerialNumber == null ? (Boolean?)null : x.IsDemoFlexInstrument);
                    // A side counts as in the middle of an update only when it has a serial.
                    // IsUpgradeAvailableDependingOnVersionAndModel then always reports an upgrade
                    // for it.
                    this.IsInUpdateProgress = instruments.Select(x => x.SerialNumber != null && x.IsInstrumentInFirmwareUpdateProcess);
                    this.ReconnectionStatus.Left =
                        instruments.HasSide(StrictSide.Left) ? CommonUI.Support.DemoManager.ReconnectionStatus.NotStarted : (ReconnectionStatus?)null;
                    this.ReconnectionStatus.Right =
                        instruments.HasSide(StrictSide.Right) ? CommonUI.Support.DemoManager.ReconnectionStatus.NotStarted : (ReconnectionStatus?)null;
                    base.Initialize();
                    InitializeForcedScenario();
                    this.notificationService.Value.CloseNotifications(this.notificationTokensProvider.Value
                        .PricePointChangeNoConnectionToken);
                    break;
                default:
                    throw new InvalidOperationException(
                        "How did you end up here? This case is not supported");
            }

            // Both paths end by recomputing HiStatus for every side and refreshing the UI once.
            UpdateHiStatus();
            NotifyUi();
        }

        /// <summary>
        /// Requests the package list for the demo sides' serials only. The answer arrives later
        /// through OnPricePointAvailabilityChanged.
        /// </summary>
        private void InitializeForcedScenario()
        {
            var localSerialNumbers = GetLocalSerialNumbers();
            this.demoFlexSupport.Value.CheckAvailablePricePointsPackages(localSerialNumbers);
        }

        /// <summary>
        /// Builds the array and the commands first, because SetSelectedPricePoint searches both.
        /// First throws if the target model is not among them, for example when the mixed-case
        /// filter removed it.
        /// </summary>
        private void InitializeNormalScenario(PricePointDetails selectedPricePoint)
        {
            availablePricePoints = GetAvailablePricePoints()
                .ToArray();
            CreateAvailablePricePointsCommands();
            SetSelectedPricePoint(selectedPricePoint.InternalInstrumentModel);
        }

        /// <summary>
        /// Subscribing with += keeps this view model referenced by the demo support until
        /// UnsubscribeFromEvents removes both handlers.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            this.demoFlexSupport.Value.PricePointApplied += this.OnPricePointApplied;
            this.demoFlexSupport.Value.PricePointAvailabilityChanged += this.OnPricePointAvailabilityChanged;
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            this.demoFlexSupport.Value.PricePointApplied -= this.OnPricePointApplied;
            this.demoFlexSupport.Value.PricePointAvailabilityChanged -= this.OnPricePointAvailabilityChanged;
        }

        /// <summary>
        /// Uses the start variant that also handles a connection lost during the upgrade.
        /// </summary>
        protected override void StartWithConnected(IInstrumentFirmwareUpgradeSupport instrumentFirmwareUpgradeSupport)
        {
            instrumentFirmwareUpgradeSupport.StartWithConnectedAndHandleConnectionLost();
        }

        /// <summary>
        /// True only if at least one instrument was upgraded and every upgraded one succeeded.
        /// Example: Left succeeded and Right was not attempted gives true; a failed Left gives
        /// false; no upgrades gives false.
        /// </summary>
        protected override Boolean ShouldContinueFlow() =>
            DetectedInstruments.Any(x => x.UpgradeOccurred) &&
            DetectedInstruments.Where(x => x.UpgradeOccurred).All(x => x.UpdateStatus == HIUpgradeStatus.UpdateSucceeded);

        /// <summary>
        /// Runs the base refresh, then the step hook, footer and command states, and finally the
        /// computed properties that the base class does not raise.
        /// </summary>
        protected override void NotifyUi()
        {
            base.NotifyUi();
            UpdateWizardStep();
            UpdateFooterText();
            CancelCommand?.Refresh();
            Commands.ForEach(x => x.Refresh());

            RaisePropertyChanged(nameof(AreAllInstrumentsRechargeable));
            RaisePropertyChanged(nameof(DetectedInstruments));
            RaisePropertyChanged(nameof(SeparatorVisible));
            RaisePropertyChanged(nameof(UpdatingPackages));
        }

        /// <summary>
        /// Marks every side in ReconnectionStatus as Reconnecting.
        /// UpdateReconnectionStatusAfterDetectionStatusChanged later resolves each one when
        /// detection reports that side.
        /// </summary>
        protected override void BeforeReconnect()
        {
            this.Logging.Debug("DemoFlex Wizard reconnection process started.");
            PerformanceLogging.Value.LogEvent("DemoFlexWizardReconnectClicked");
            foreach (var side in this.ReconnectionStatus.Sides)
            {
                this.ReconnectionStatus[side] = CommonUI.Support.DemoManager.ReconnectionStatus.Reconnecting;
            }

            TroubleshootData.Reset();
        }

        /// <summary>
        /// Sides that already succeeded keep their 100% progress and success texts. Only the other
        /// sides are reset, so a retry after a partial failure shows progress just where work
        /// remains.
        /// </summary>
        protected override void BeforeUpdate()
        {
            foreach (var side in this.ReconnectionStatus.Sides)
            {
                this.ReconnectionStatus[side] = CommonUI.Support.DemoManager.ReconnectionStatus.NotStarted;
            }

            foreach (var side in DetectedInstruments.Sides)
            {
                if (DetectedInstruments[side].UpdateStatus != HIUpgradeStatus.UpdateSucceeded)
                {
                    HiUpgradeProgress[side] = 0;
                    HiProgressHeader[side] = GetLocalizedString("String.DemoManager.Wizard.ProgressInfo.Updating");
                    HiProgressAdditionalInfo[side] =
                        GetLocalizedString("String.DemoManager.Wizard.ProgressInfo.TimeRemaining");
                    HiProgressText[side] = string.Empty;
                    HiProgressSeverity[side] = null;
                }
            }

            // The session is updated and the troubleshoot tips cleared before the step changes.
            // The package is then chosen by the selected command's Id, which is the internal
            // model, so SelectedPricePointCommand must be set by this point.
            this.transferSettingsSourceManager.Value.UpdateSession();
            TroubleshootData.Reset();
            this.CurrentStep = DemoFlexWizardStep.Update;
            this.demoFlexSupport.Value.SelectDemoFlexPackage(SelectedPricePointCommand.Id);
        }

        /// <summary>
        /// The base handler updates the instrument data first; the bar and time text are then
        /// copied from it.
        /// </summary>
        protected override void OnInstrumentUpgradeProgressChanged(Object sender, ProgressTimerEventArgs e)
        {
            base.OnInstrumentUpgradeProgressChanged(sender, e);
            HiUpgradeProgress[e.Side] = DetectedInstruments[e.Side].Progress;
            HiProgressText[e.Side] = DetectedInstruments[e.Side].EstimatedTimeLeftFormated;
        }

        /// <summary>
        /// Marks the side complete and rewrites its version, model and name to the target locally.
        /// Later version/model comparisons therefore treat it as up to date.
        /// </summary>
        protected override void OnInstrumentUpgradeSucceeded(Object sender, InstrumentUpgradeSucceededEvent e)
        {
            base.OnInstrumentUpgradeSucceeded(sender, e);
            HiUpgradeProgress[e.Side] = 100;
            HiProgressHeader[e.Side] =
                GetLocalizedString("String.DemoManager.Wizard.ProgressInfo.UpdateSuccessful");
            HiProgressAdditionalInfo[e.Side] = String.Empty;
            HiProgressText[e.Side] = string.Empty;
            HiProgressSeverity[e.Side] = Severity.OK;
            DetectedInstruments[e.Side].CurrentVersion = TargetFirmwareVersion;
            DetectedInstruments[e.Side].InstrumentModel = this.selectedPricePoint.InternalInstrumentModel;
            DetectedInstruments[e.Side].Name = GetInstrumentName(DetectedInstruments[e.Side].InstrumentModel, DetectedInstruments[e.Side].Style);
            // Finish is reached only when every instrument is finished and none failed. A success
            // on one side while the other failed stays on Update.
            if (AllFinished && !AnyFailed)
            {
                TroubleshootData.Reset();
                CurrentStep = DemoFlexWizardStep.Finish;
            }

            NotifyUi();
        }

        /// <summary>
        /// A non-empty snapshot means this detection follows a reconnect after a failure, so sides
        /// that succeeded before get their succeeded status restored before anything else is
        /// recomputed.
        /// </summary>
        protected override void AfterDetectionStatusChanged()
        {
            if (HasPreviouslyDetectedInstruments())
            {
                this.Logging.Debug("DemoFlex Wizard reconnection process ended.");
                RestoreUpdateSucceededUpdateStatusAfterReconnection();
            }

            UpdateInstrumentsSource();
            // The demo flags are recomputed from the detected instruments, replacing the ones set
            // in Initialize.
            this.IsDemoFlexInstrument = this.DetectedInstruments.ToSideable.Select(x => (Boolean?)x.IsDemoFlexInstrument);
            switch (this.CurrentStep)
            {
                case DemoFlexWizardStep.GetReady:
                    // On GetReady, every detection change runs package retrieval again. It returns
                    // without a request when the package is already cached for every demo side.
                    RetrieveUpdatePackage();
                    break;
                case DemoFlexWizardStep.Update:
                    // On Update, passing true treats the package as available, so UpgradeAvailable
                    // follows only the demo flag and the version/model check.
                    ResetUpgradeAvailable(true);
                    UpdateCommand.Refresh();
                    ReconnectCommand.Refresh();
                    UpdateReconnectionStatusAfterDetectionStatusChanged();
                    TroubleshootData.HandleTroubleshootingAfterReconnect(
                        this.previouslyDetectedInstruments, this.DetectedInstruments);
                    break;
            }

            HandleNotificationsIfBatteryIsTooLowForUpdate();
            NotifyUi();

            if (HasPreviouslyDetectedInstruments())
            {
                PerformanceLogging.Value.LogEvent("DemoFlexWizardReconnectCompleted");
            }
        }

        /// <summary>
        /// Allowed only when no package download is pending and no server error is showing. For
        /// demo instruments with an update, either none is too low on battery, or every low one is
        /// charging in a charger that supports fitting.
        /// </summary>
        protected override Boolean CanUpdate()
        {
            return base.CanUpdate() && UpdatingPackages.All(x => !x) && !IsAvailableRetryServer() &&
                   (!IsBatteryLevelTooLowForFitting() || AllBatteryLevelTooLowForFittingInstrumentsAreCharging());
        }

        /// <summary>
        /// Never available on Finish. On GetReady it is always offered. On Update it is offered
        /// while upgrading, or when idle and SerialsMatchAndUpgradeIsAvailable holds.
        /// </summary>
        protected override Boolean IsUpdateCommandAvailable()
        {
            return base.IsUpdateCommandAvailable() && CurrentStep != DemoFlexWizardStep.Finish &&
                   (CurrentStep == DemoFlexWizardStep.GetReady ||
                    CurrentStep == DemoFlexWizardStep.Update && IsUpgrading || CurrentStep == DemoFlexWizardStep.Update &&
                    this.IsIdle && SerialsMatchAndUpgradeIsAvailable());
        }

        /// <summary>
        /// Reconnect is offered on Update only when no upgrade is running and something failed,
        /// everything finished, or the serials or upgrade state no longer match the snapshot.
        /// </summary>
        protected override Boolean IsReconnectCommandAvailable()
        {
            return CurrentStep == DemoFlexWizardStep.Update && !IsUpgrading &&
                   (AnyFailed || AllFinished || !SerialsMatchAndUpgradeIsAvailable());
        }

        /// <summary>
        /// True with no snapshot. Otherwise each previous side must carry the same serial now, and
        /// must also be non-demo, not have failed, or have an upgrade available again. Example:
        /// Left serial A failed before and is now demo with UpgradeAvailable false, which gives
        /// false.
        /// </summary>
        protected Boolean SerialsMatchAndUpgradeIsAvailable()
        {
            return this.previouslyDetectedInstruments == null ||
                   this.previouslyDetectedInstruments.All(p =>
                       DetectedInstruments[p.Side]?.Serial == p.Serial &&
                       (DetectedInstruments[p.Side].IsDemoFlexInstrument == false ||
                        p.UpdateStatus != HIUpgradeStatus.UpdateFailed ||
                        DetectedInstruments[p.Side].UpgradeAvailable));
        }

        /// <summary>
        /// Checks whether the instrument detected on the given side has the same serial number
        /// as the instrument detected there before.
        /// </summary>
        private Boolean SerialMatchesWithPreviousHI(StrictSide side)
        {
            // There is nothing to compare when no snapshot exists or the snapshot has no
            // instrument on this side, so both cases count as a match.
            if (this.previouslyDetectedInstruments == null)
            {
                return true;
            }

            var previous = this.previouslyDetectedInstruments.FirstOrDefault(pInst => pInst.Side == side);
            if (previous == null)
            {
                return true;
            }

            if (previous.Serial == this.DetectedInstruments[side].Serial)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Outside Update, or with no failure, the earlier snapshot is kept rather than cleared.
        /// </summary>
        protected override void StorePreviouslyDetectedInstruments()
        {
            if (this.CurrentStep == DemoFlexWizardStep.Update && AnyFailed)
            {
                this.previouslyDetectedInstruments = DetectedInstruments;
            }
        }

        /// <summary>
        /// During Update, only sides present in the snapshot may change connection state; on other
        /// steps every side may.
        /// </summary>
        protected override void UpdateSideConnectionState(StrictSide side, InstrumentDetectionStatusChangedEvent obj)
        {
            if (this.CurrentStep != DemoFlexWizardStep.Update ||
                this.previouslyDetectedInstruments?.Any(x => x.Side == side) == true)
            {
                base.UpdateSideConnectionState(side, obj);
            }
        }

        /// <summary>
        /// On Update with a snapshot, instruments whose serial matches a previous instrument that
        /// did not fail are dropped. Example: previous Left A succeeded and Right B failed; A is
        /// removed, B is kept, and a new serial C is kept.
        /// </summary>
        protected override IEnumerable<HiFirmwareInformationData> FilterFailedInstruments(
            IEnumerable<HiFirmwareInformationData> instrumentsToUpdate)
        {
            var availableInstruments = new List<HiFirmwareInformationData>(instrumentsToUpdate);

            if (this.CurrentStep == DemoFlexWizardStep.Update && this.previouslyDetectedInstruments != null)
            {
                availableInstruments.RemoveAll(inst =>
                    this.previouslyDetectedInstruments.Any(
                        pInst => pInst.Serial == inst.Serial && pInst.UpdateStatus != HIUpgradeStatus.UpdateFailed));
            }

            return availableInstruments;
        }

        /// <summary>
        /// On error the bar is filled to 100 with Error severity. The additional info is chosen by
        /// MapInstrumentUpgradeErrorToHiProgressAdditionalInfoStringKey, and the troubleshoot
        /// scenario is set for the selected medium.
        /// </summary>
        protected override void OnInstrumentUpgradeError(Object sender, InstrumentUpgradeErrorEvent e)
        {
            base.OnInstrumentUpgradeError(sender, e);
            HiUpgradeProgress[e.Side] = 100;
            HiProgressHeader[e.Side] =
                GetLocalizedString("String.DemoManager.Wizard.ProgressInfo.UpdateFailed");
            HiProgressAdditionalInfo[e.Side] = GetLocalizedString(MapInstrumentUpgradeErrorToHiProgressAdditionalInfoStringKey(e.Error, e.Side));
            HiProgressText[e.Side] = String.Empty;
            HiProgressSeverity[e.Side] = Severity.Error;
            TroubleshootData.SetScenario(e.Error, e.Side, this.Mediums.SelectedValue, true);
            // The cast expects UpdateStatusContent to hold a UIDataItem; its label and icon are
            // switched to the failure state.
            var currentInstrumentInfo = (UIDataItem)DetectedInstruments[e.Side].UpdateStatusContent;
            currentInstrumentInfo.LabelKey = "String.DemoManager.Wizard.ProgressInfo.UpdateFailed";
            currentInstrumentInfo.GraphicKey = "Private.Path.Icons.Indicator.Attention";
            this.usageLogging.Value.LogDemoFlexFirmwarePackageProgrammingFailedEvent(e.Error);
        }

        /// <summary>
        /// Cancel can run whenever the view model is not busy. RetryServer's can-execute is always
        /// true, and its further predicate is IsAvailableRetryServer.
        /// </summary>
        protected override void AddCommands()
        {
            base.AddCommands();
            UpdateCommand.LabelKey = "String.DemoManager.Wizard.Command.Update";
            CancelCommand = new UICommand(
                ExecuteCancel,
                () => CanExecuteCancel())
                .Init(command =>
                {
                    command.Id = "Cancel";
                    command.LabelKey = "String.Common.Command.Cancel.Label";
                });
            RetryServerCommand = new UICommand(
                    ExecuteRetryServer,
                    () => true,
                    () => IsAvailableRetryServer())
                .Init(command =>
                {
                    command.Id = "RetryServer";
                    command.LabelKey = "String.Common.Command.Retry.Label";
                    command.IsPreferred = true;
                });
        }

        protected Boolean CanExecuteCancel() => !IsBusy();

        /// <summary>
        /// Only sides marked Reconnecting change. Connected becomes Match or the "serials didn't
        /// match" status, depending on the serial check. Disconnected becomes NotConnected. Any
        /// other state stays Reconnecting until a later change.
        /// </summary>
        private void UpdateReconnectionStatusAfterDetectionStatusChanged()
        {
            foreach (var side in Header.State.Sides)
            {
                if (this.ReconnectionStatus[side] == CommonUI.Support.DemoManager.ReconnectionStatus.Reconnecting)
                {
                    if (Header.State[side] == ConnectionState.Connected)
                    {
                        this.ReconnectionStatus[side] = SerialMatchesWithPreviousHI(side)
                            ? CommonUI.Support.DemoManager.ReconnectionStatus.Match
                            : CommonUI.Support.DemoManager.ReconnectionStatus.KeepedFirmwareVersionSerialsDidntMatch;
                    }
                    else if (Header.State[side] == ConnectionState.Disconnected)
                    {
                        this.ReconnectionStatus[side] = CommonUI.Support.DemoManager.ReconnectionStatus.NotConnected;
                    }
                }
            }
        }

        /// <summary>
        /// With no price point commands, only the forced scenario can recover, by asking for the
        /// package list again; the normal path throws there. With commands present, the selected
        /// package is requested again.
        /// </summary>
        private void ExecuteRetryServer()
        {
            CloseServerCommunicationNotifications();
            RemoveDemoHiStatus();
            if (this.AvailablePricePointsCommands.IsNullOrEmpty())
            {
                if (IsForcedScenario)
                {
                    var localSerialNumbers = GetLocalSerialNumbers();
                    this.demoFlexSupport.Value.CheckAvailablePricePointsPackages(localSerialNumbers);
                }
                else
                {
                    throw new InvalidOperationException(
                        "Packages should already been in cache, no reason to be here");
                }
            }
            else
            {
                RetrieveUpdatePackage();
            }

            // The result is reset to Success at once; a new failure comes back through the event
            // handlers and sets it again.
            ServerCommunicationResult = PackageRequestResult.Success;
            RetryServerCommand.Refresh();
        }

        /// <summary>
        /// Keeps only the serials of sides whose demo flag is true. Example: Left "S1" demo and
        /// Right "S2" non-demo gives a Sideable holding Left "S1" only.
        /// </summary>
        private Sideable<String> GetLocalSerialNumbers() =>
            this.DetectedSerialNumbers.SidedValuesForSides(this.DetectedSerialNumbers).Where(serialNumber =>
                    this.IsDemoFlexInstrument.Value(serialNumber.Side) == true)
                .Aggregate(new Sideable<String>(),
                    (acc, x) =>
                    {
                        acc.Assign(x.Side, x.Value);
                        return acc;
                    });

        protected Boolean IsAvailableRetryServer()
        {
            return ServerCommunicationResult == PackageRequestResult.NoInternet ||
                   ServerCommunicationResult == PackageRequestResult.DataCorruption;
        }

        /// <summary>
        /// Only demo instruments with an upgrade available are checked; a null low-battery flag
        /// does not count as low.
        /// </summary>
        private Boolean IsBatteryLevelTooLowForFitting()
        {
            return DetectedInstruments
                .Where(hi => hi.IsDemoFlexInstrument && hi.UpgradeAvailable)
                .Any(x => x.BatteryData.IsBatteryLevelTooLowForFitting == true);
        }

        /// <summary>
        /// All over an empty set is true, so with no low instrument this check does not block.
        /// </summary>
        private Boolean AllBatteryLevelTooLowForFittingInstrumentsAreCharging()
        {
            return DetectedInstruments
                .Where(hi => hi.IsDemoFlexInstrument && hi.UpgradeAvailable &&
                             hi.BatteryData.IsBatteryLevelTooLowForFitting == true)
                .All(hi => IsInstrumentFittingInTheChargerCapable.Value(hi.Side) &&
                           hi.BatteryData.IsBatteryCharging == true);
        }

        /// <summary>
        /// A null availablePricePoints yields an empty list. Assigning a new list replaces the
        /// property value and so notifies the UI.
        /// </summary>
        protected void CreateAvailablePricePointsCommands()
        {
            List<UICommand> pricePointsCommands = new List<UICommand>();
            if (this.availablePricePoints != null)
            {
                IEnumerable<PricePointDetails> sortedPricePointDetails =
                    this.sortingService.Value.Sort("Instrument.Families", this.availablePricePoints,
                        p => p.InternalInstrumentModel, null, true);
                pricePointsCommands.AddRange(sortedPricePointDetails.Select(CreateCommandForPricePoint));
            }

            AvailablePricePointsCommands = pricePointsCommands;
        }

        /// <summary>
        /// The command Id is the internal model, which SetSelectedPricePoint and BeforeUpdate use
        /// for lookups. The label is computed through a delegate when the UI asks for it.
        /// </summary>
        protected virtual UICommand CreateCommandForPricePoint(PricePointDetails pricePointDetails)
        {
            var command = new UICommand(
                () => ExecutePricePointAvailableSubCommand(pricePointDetails)).Init(cmd =>
            {
                cmd.Id = pricePointDetails.InternalInstrumentModel;
                cmd.SetResourceLabelDelegate(() =>
                    this.instrumentNameProvider.Value.GetLocalizedInstrumentName(pricePointDetails.InternalInstrumentModel, null, null, null));
            });
            return command;
        }

        /// <summary>
        /// On GetReady an estimated time is shown only when some instrument has an upgrade
        /// available. Example: 150 seconds formats as 2 minutes and 30 seconds.
        /// </summary>
        protected void UpdateFooterText()
        {
            switch (CurrentStep)
            {
                case DemoFlexWizardStep.GetReady:
                    if (DetectedInstruments.Any(x => x.UpgradeAvailable))
                    {
                        var updateTime = GetUpdateTime();
                        FooterText = string.Format(GetLocalizedString("String.DemoManager.Wizard.Footer.UpdateTimeInfo.Format(Min.Sec)"),
                            (int)updateTime.TotalMinutes, updateTime.Seconds);
                    }
                    else
                    {
                        FooterText = String.Empty;
                    }

                    break;
                case DemoFlexWizardStep.Finish:
                    FooterText = GetLocalizedString("String.DemoManager.Wizard.Footer.FinishInfo");
                    break;
                default:
                    FooterText = String.Empty;
                    break;
            }
        }

        /// <summary>
        /// Settings can always be restored in this wizard.
        /// </summary>
        protected override void UpdateCanRestoreSettings()
        {
            CanRestoreSettings = true;
        }

        /// <summary>
        /// Does nothing until a price point is selected. If the package is cached for every demo
        /// side, UpgradeAvailable and the status are recomputed per side. Otherwise demo sides are
        /// marked as updating, their status is cleared, the delayed downloading status is
        /// scheduled, and a request is sent.
        /// </summary>
        private void RetrieveUpdatePackage()
        {
            if (this.selectedPricePoint == null)
            {
                return;
            }

            var isSelectedPricePointPackageInCache = IsSelectedPricePointPackageInCache();
            // A side is marked as updating only when it is detected, is demo, and the package is
            // not cached.
            this.UpdatingPackages.Assign(StrictSide.Left,
                DetectedInstruments.Left?.IsDemoFlexInstrument == true && !isSelectedPricePointPackageInCache);
            this.UpdatingPackages.Assign(StrictSide.Right,
                DetectedInstruments.Right?.IsDemoFlexInstrument == true && !isSelectedPricePointPackageInCache);
            ResetUpgradeAvailable(isSelectedPricePointPackageInCache);
            UpdateCommand.Refresh();
            if (isSelectedPricePointPackageInCache)
            {
                foreach (var side in DetectedInstruments.Sides)
                {
                    DetectedInstruments[side].UpgradeAvailable =
                        IsUpgradeAvailableDependingOnVersionAndModel(DetectedInstruments[side]);
                    NotifyUiAfterPricePointApplied(side, false);
                }
            }
            else
            {
                RemoveDemoHiStatus();
                UpdateHiStatusToDownloadingAfterDelay();

                if (IsForcedScenario)
                {
                    // In the mixed case only the single demo side's serial is sent; Single throws
                    // unless exactly one side is flagged true.
                    if (IsMixedCaseScenario)
                    {
                        var side = IsDemoFlexInstrument.SidesWhere(x => x == true).Single();
                        var serialNumber = new Sideable<string>();
                        serialNumber.Assign(side, DetectedSerialNumbers.Value(side));
                        this.demoFlexSupport.Value.RetrieveUpdatePackageData(serialNumber, new[] { side },
                            this.selectedPricePoint);
                    }
                    else
                    {
                        this.demoFlexSupport.Value.RetrieveUpdatePackageData(DetectedSerialNumbers,
                            DetectedInstruments.Sides.ToArray(), this.selectedPricePoint);
                    }
                }
                else
                {
                    // The normal scenario sends only the sides, without serial numbers.
                    this.demoFlexSupport.Value.RetrieveUpdatePackageData(DetectedInstruments.Sides.ToArray(),
                        this.selectedPricePoint);
                }
            }
        }

        /// <summary>
        /// User-cancelled results are ignored. A success for a model other than the selected one is
        /// only cached: the side's token is not cancelled and the UI is not touched.
        /// </summary>
        private void OnPricePointApplied(Object sender, PricePointAppliedEvent e)
        {
            if (e.Result == PackageRequestResult.CancelledByUser)
            {
                return;
            }

            if (e.Success && e.InternalInstrumentModel != this.selectedPricePoint.InternalInstrumentModel)
            {
                this.appliedPricePointsCache.Add((e.Side, e.InternalInstrumentModel));
                return;
            }

            // Cancelling the side's token keeps the delayed "downloading" status from overwriting
            // the result shown below.
            CancelDownloadingDataStatusTokens(e.Side);

            if (e.Success && e.InternalInstrumentModel == this.selectedPricePoint.InternalInstrumentModel)
            {
                this.appliedPricePointsCache.Add((e.Side, e.InternalInstrumentModel));
                DetectedInstruments[e.Side].UpgradeAvailable =
                    IsUpgradeAvailableDependingOnVersionAndModel(DetectedInstruments[e.Side]);
            }
            else
            {
                // On failure the result is stored, the retry command and notification are
                // refreshed, and the side is marked as having no upgrade.
                HandlePricePointAppliedResult(e.Result);
                DetectedInstruments[e.Side].UpgradeAvailable = false;
            }

            NotifyUiAfterPricePointApplied(e.Side, !e.Success);
            HandleNotificationsIfBatteryIsTooLowForUpdate();
        }

        /// <summary>
        /// Clears the side's updating flag and recomputes its HiStatus, passing the server-error
        /// flag so a failed side shows the error status.
        /// </summary>
        private void NotifyUiAfterPricePointApplied(StrictSide side, Boolean serverError)
        {
            RaisePropertyChanged(nameof(DetectedInstruments));
            this.UpdatingPackages.Assign(side, false);
            UpdateCommand.Refresh();
            UpdateHiStatus(false, side, serverError);
            UpdateFooterText();
            RaisePropertyChanged(nameof(HasUpdateableItem));
            RaisePropertyChanged(nameof(UpdatingPackages));
        }

        private void HandlePricePointAppliedResult(PackageRequestResult result)
        {
            ServerCommunicationResult = result;
            RetryServerCommand.Refresh();
            UpdateCommand.Refresh();
            RequestNoServerCommunicationNotification(result);
        }

        /// <summary>
        /// Empty hook; derived classes show the notification for a failed server request.
        /// </summary>
        protected virtual void RequestNoServerCommunicationNotification(PackageRequestResult result)
        {
        }

        /// <summary>
        /// Empty hook; derived classes close the notifications opened by
        /// RequestNoServerCommunicationNotification.
        /// </summary>
        protected virtual void CloseServerCommunicationNotifications()
        {
        }

        /// <summary>
        /// Acts only in the forced scenario and only while no price point is selected. An empty
        /// cache is reported as NoInternet. Otherwise the first available model that is also in the
        /// event's possible models is selected; when none matches, selectedPricePoint stays null
        /// and no package is requested.
        /// </summary>
        private void OnPricePointAvailabilityChanged(Object sender, PricePointAvailabilityChangedEvent e)
        {
            if (IsForcedScenario)
            {
                if (this.selectedPricePoint == null)
                {
                    this.availablePricePoints = GetAvailablePricePoints()?.ToArray();
                    var isPackageAvailable = !this.availablePricePoints.IsNullOrEmpty();
                    PackageRequestResult result;

                    if (isPackageAvailable)
                    {
                        result = e.Result;
                        CreateAvailablePricePointsCommands();

                        var internalInstrumentModel =
                            this.availablePricePoints?.Select(x => x.InternalInstrumentModel)
                                .Intersect(e.PossibleInternalInstrumentsModels ?? Enumerable.Empty<String>())
                                .FirstOrDefault();
                        SetSelectedPricePoint(internalInstrumentModel);
                        if (this.selectedPricePoint != null)
                        {
                            SelectedPricePointCommand =
                                AvailablePricePointsCommands.First(x =>
                                    x.Id == this.selectedPricePoint.InternalInstrumentModel);
                            RetrieveUpdatePackage();
                        }

                        NotifyUi();
                    }
                    else
                    {
                        result = PackageRequestResult.NoInternet;
                    }

                    // The event's result is recorded through the same path as a package result, so
                    // a failure here also enables Retry.
                    HandlePricePointAppliedResult(result);
                }
            }
        }

        /// <summary>
        /// Sides are visited right first when no side is given. The order of precedence is:
        /// downloading, then upgrade available, then server error, then up to date, and the last
        /// only when price points exist. With none of these the status is left unchanged.
        /// </summary>
        protected void UpdateHiStatus(Boolean downloadingData = false, StrictSide? side = null, Boolean serverError = false)
        {
            foreach (var sideToUpdate in side.HasValue
                         ? new[] { side.Value }
                         : new[] { StrictSide.Right, StrictSide.Left })
            {
                if (this.DetectedInstruments[sideToUpdate] != null)
                {
                    if (downloadingData)
                    {
                        UpdateHiStatusIfDownloadingData(sideToUpdate);
                    }
                    else if (this.DetectedInstruments[sideToUpdate].UpgradeAvailable)
                    {
                        UpdateHiStatusIfUpgradeAvailable(sideToUpdate);
                    }
                    else if (serverError)
                    {
                        UpdateHiStatusIfServerError(sideToUpdate);
                    }
                    else if (this.availablePricePoints != null && this.availablePricePoints.Any())
                    {
                        UpdateHiStatusIfUpToDate(sideToUpdate);
                    }
                }

                // In the mixed case the non-demo side always ends with the non-demo label and
                // tooltip, even after another status was written above.
                if (IsMixedCaseScenario && this.IsDemoFlexInstrument.Value(sideToUpdate) == false)
                {
                    UpdateHiStatusIfMixedCaseScenarioAndNonDemoInstrument(sideToUpdate);
                }
            }
        }

        protected virtual void UpdateHiStatusIfDownloadingData(StrictSide sideToUpdate)
        {
            this.HiStatus[sideToUpdate].LabelKey = downloadingDataKey;
            this.HiStatus[sideToUpdate].GraphicKey = DownloadingDataGraphicKey;
            this.HiStatus[sideToUpdate].DescriptionKey = null;
        }

        /// <summary>
        /// Null by default; derived classes can supply an icon for the downloading state.
        /// </summary>
        protected virtual String DownloadingDataGraphicKey => null;

        private void UpdateHiStatusIfUpgradeAvailable(StrictSide sideToUpdate)
        {
            this.HiStatus[sideToUpdate].LabelKey = updateAvailableKey;
            this.HiStatus[sideToUpdate].GraphicKey = null;
            this.HiStatus[sideToUpdate].DescriptionKey = null;
        }

        /// <summary>
        /// Unlike the other updaters, this one leaves DescriptionKey as it was.
        /// </summary>
        protected virtual void UpdateHiStatusIfServerError(StrictSide sideToUpdate)
        {
            this.HiStatus[sideToUpdate].LabelKey = serverErrorKey;
            this.HiStatus[sideToUpdate].GraphicKey = serverErrorDataKey;
        }

        protected virtual void UpdateHiStatusIfUpToDate(StrictSide sideToUpdate)
        {
            this.HiStatus[sideToUpdate].LabelKey = upToDateKey;
            this.HiStatus[sideToUpdate].GraphicKey = null;
            this.HiStatus[sideToUpdate].DescriptionKey = null;
        }

        protected virtual void UpdateHiStatusIfMixedCaseScenarioAndNonDemoInstrument(StrictSide sideToUpdate)
        {
            this.HiStatus[sideToUpdate].LabelKey = nonDemoInstrumentKey;
            this.HiStatus[sideToUpdate].GraphicKey = null;
            this.HiStatus[sideToUpdate].DescriptionKey = NonDemoHiToolTipKey;
        }

        /// <summary>
        /// Reselecting the same details object returns at once. Otherwise pending cloud requests
        /// are cancelled, the error state and notifications are cleared, and retrieval starts for
        /// the new price point.
        /// </summary>
        protected void ExecutePricePointAvailableSubCommand(PricePointDetails pricePointDetails)
        {
            if (ReferenceEquals(this.selectedPricePoint, pricePointDetails))
            {
                return;
            }

            this.demoFlexSupport.Value.CancelAllCloudRequests();
            SetSelectedPricePoint(pricePointDetails.InternalInstrumentModel);
            CloseServerCommunicationNotifications();
            ServerCommunicationResult = PackageRequestResult.Success;
            RetrieveUpdatePackage();
        }

        /// <summary>
        /// Callers get a new container holding the current left and right entries, not the field
        /// itself.
        /// </summary>
        protected override ObservableSideable<HiFirmwareInformationData> GetInstrumentsSource() =>
            new ObservableSideable<HiFirmwareInformationData>(this.instrumentsSource.Left,
                this.instrumentsSource.Right);

        /// <summary>
        /// A side is set when it is empty or the newly detected instrument has the same serial.
        /// Example: Left holds serial A; a detection of A replaces it, while serial B leaves A in
        /// place.
        /// </summary>
        private void UpdateInstrumentsSource()
        {
            if (this.DetectedInstruments != null)
            {
                if (this.DetectedInstruments.HasRight && (this.instrumentsSource.Right == null ||
                                                          this.instrumentsSource.Right.Serial ==
                                                          this.DetectedInstruments.Right.Serial))
                {
                    this.instrumentsSource.Right = this.DetectedInstruments.Right;
                }

                if (this.DetectedInstruments.HasLeft && (this.instrumentsSource.Left == null ||
                                                         this.instrumentsSource.Left.Serial ==
                                                         this.DetectedInstruments.Left.Serial))
                {
                    this.instrumentsSource.Left = this.DetectedInstruments.Left;
                }
            }
        }

        /// <summary>
        /// Sides whose snapshot entry had UpdateSucceeded get that status reapplied to the newly
        /// detected instrument.
        /// </summary>
        private void RestoreUpdateSucceededUpdateStatusAfterReconnection()
        {
            foreach (var side in DetectedInstruments.Sides)
            {
                var previousDetectedInstrument = this.previouslyDetectedInstruments?.FirstOrDefault(x => x.Side == side);
                if (previousDetectedInstrument != null &&
                    previousDetectedInstrument.UpdateStatus == HIUpgradeStatus.UpdateSucceeded)
                {
                    DetectedInstruments[side]
                        .UpdateSucceeded(false);
                }
            }
        }

        /// <summary>
        /// Returns false when there is no snapshot, because null compared with true is false.
        /// Otherwise every previous side/serial pair must appear among the detected instruments.
        /// </summary>
        private Boolean DetectedAllPreviousInstruments()
        {
            return this.previouslyDetectedInstruments?
                .All(x => this.DetectedInstruments.Any(v => v.Side == x.Side && v.Serial == x.Serial)) == true;
        }

        /// <summary>
        /// Both sides outside the mixed case use the left instrument's binaural estimate. Otherwise
        /// a monaural estimate is used, preferring left, and with no instrument the result is zero.
        /// Example: a mixed case with both sides detected uses the left monaural time.
        /// </summary>
        private TimeSpan GetUpdateTime()
        {
            if (DetectedInstruments.HasBoth && !IsMixedCaseScenario)
            {
                return TimeSpan.FromSeconds(DetectedInstruments.Left.EstimatedTimeBinaural);
            }

            if (DetectedInstruments.HasLeft)
            {
                return TimeSpan.FromSeconds(DetectedInstruments.Left.EstimatedTimeMonaural);
            }

            if (DetectedInstruments.HasRight)
            {
                return TimeSpan.FromSeconds(DetectedInstruments.Right.EstimatedTimeMonaural);
            }
            return TimeSpan.Zero;
        }

        /// <summary>
        /// In the mixed case only price points whose model equals the non-demo instrument's model
        /// are kept.
        /// </summary>
        private IEnumerable<PricePointDetails> GetAvailablePricePoints()
        {
            var availablePricePoints = this.demoFlexSupport.Value.GetCachedPossiblePricePoints();

            if (IsMixedCaseScenario && availablePricePoints != null)
            {
                var side = IsDemoFlexInstrument.SidesWhere(x => x == false).First();
                var nonDemoInstrumentModel = DetectedInstruments[side].InstrumentModel;
                availablePricePoints =
                    availablePricePoints.Where(x => x.InternalInstrumentModel == nonDemoInstrumentModel);
            }

            return availablePricePoints;
        }

        /// <summary>
        /// A null model leaves the previous selection untouched. The command list must already
        /// exist, because both lookups use First and throw when nothing matches.
        /// </summary>
        private void SetSelectedPricePoint(String selectedPricePoint)
        {
            if (selectedPricePoint != null)
            {
                this.selectedPricePoint = this.availablePricePoints.First(pp => pp.InternalInstrumentModel == selectedPricePoint);
                SelectedPricePointCommand = AvailablePricePointsCommands.First(x => x.Id == this.selectedPricePoint.InternalInstrumentModel);
            }
        }

        /// <summary>
        /// True only when every detected demo side has the selected model in the cache; with no
        /// demo sides it is true. Example: Left and Right demo with only Left cached gives false.
        /// </summary>
        private Boolean IsSelectedPricePointPackageInCache()
        {
            var updatePackageInCacheForActiveInstruments = true;
            foreach (var side in DetectedInstruments.Sides.Where(x => this.IsDemoFlexInstrument.Value(x) == true))
            {
                updatePackageInCacheForActiveInstruments =
                    updatePackageInCacheForActiveInstruments && this.appliedPricePointsCache.Contains((side,
                        this.selectedPricePoint.InternalInstrumentModel));
            }

            return updatePackageInCacheForActiveInstruments;
        }

        /// <summary>
        /// Old token sources are cancelled and disposed, and new ones created, before any delay
        /// starts, so a pending delay from an earlier request cannot show its status later.
        /// </summary>
        private void UpdateHiStatusToDownloadingAfterDelay()
        {
            // Cancelling token to handle queneing from GetReady to Update step
            CancelDownloadingDataStatusTokens();
            DisposeDownloadingDataStatusTokens();
            CreateDownloadingDataStatusTokens();

            // Parallel.ForEach only starts one delay task per demo side; the UI work itself is
            // dispatched.
            Parallel.ForEach(DetectedInstruments.Sides.Where(x => this.IsDemoFlexInstrument.Value(x) == true),
                side =>
                {
                    // The source is captured before the task starts, so a later cancel for this
                    // side reaches this delay.
                    var tokenSource = this.downloadingDataStatusTokens.Value(side);
                    this.taskService.Value.Run(() =>
                    {
                        // OnlyOnRanToCompletion skips the continuation when the delay was
                        // cancelled. The dispatched check of UpdatingPackages then drops sides
                        // whose package arrived in time.
                        return this.taskService.Value.Delay(delayToDisplayDownloadingData, tokenSource.Token)
                            .ContinueWith(_ =>
                            {
                                Invoke(() =>
                                {
                                    if (UpdatingPackages.Value(side))
                                    {
                                        UpdateHiStatus(true, side);
                                    }
                                }, DispatcherPriority.Normal);
                            }, TaskContinuationOptions.OnlyOnRanToCompletion);
                    });
                });
        }

        /// <summary>
        /// With the package not cached every side gets false; otherwise a side needs a true demo
        /// flag and a passing version/model check.
        /// </summary>
        private void ResetUpgradeAvailable(Boolean isSelectedPricePointPackageInCache)
        {
            foreach (var side in DetectedInstruments.Sides)
            {
                DetectedInstruments[side].UpgradeAvailable =
                    isSelectedPricePointPackageInCache && IsDemoFlexInstrument.Value(side) == true &&
                    IsUpgradeAvailableDependingOnVersionAndModel(DetectedInstruments[side]);
            }
        }

        /// <summary>
        /// Only demo sides are cleared; non-demo sides keep their status, such as the mixed-case
        /// label.
        /// </summary>
        private void RemoveDemoHiStatus()
        {
            foreach (var item in DetectedInstruments.Sides.Where(x => this.IsDemoFlexInstrument.Value(x) == true))
            {
                this.HiStatus[item].LabelKey = null;
                this.HiStatus[item].DescriptionKey = null;
                this.HiStatus[item].GraphicKey = null;
            }
        }

        /// <summary>
        /// Cancels the given side, or every detected side when none is given; sides without a
        /// source are skipped by the ?. call.
        /// </summary>
        private void CancelDownloadingDataStatusTokens(StrictSide? side = null)
        {
            var sides = side.HasValue ? new[] { side.Value } : DetectedInstruments.Sides;
            foreach (var sideToCancel in sides)
            {
                this.downloadingDataStatusTokens.Value(sideToCancel)?.Cancel();
            }
        }

        private void DisposeDownloadingDataStatusTokens()
        {
            this.downloadingDataStatusTokens
                .AsEnumerable()
                .ForEach(cts => cts.Dispose());
        }

        /// <summary>
        /// A detected demo side gets a fresh source; every other side is set to null.
        /// </summary>
        private void CreateDownloadingDataStatusTokens()
        {
            foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
            {
                if (DetectedInstruments[side] != null && this.IsDemoFlexInstrument.Value(side) == true)
                {
                    this.downloadingDataStatusTokens.Assign(side, new CancellationTokenSource());
                }
                else
                {
                    this.downloadingDataStatusTokens.Assign(side, null);
                }
            }

            this.downloadingDataStatusTokens.Left =
                DetectedInstruments.HasLeft && IsDemoFlexInstrument.Value(StrictSide.Left) == true
                    ? new CancellationTokenSource()
                    : null;

            this.downloadingDataStatusTokens.Right =
                DetectedInstruments.HasRight && IsDemoFlexInstrument.Value(StrictSide.Right) == true
                    ? new CancellationTokenSource()
                    : null;
        }

        /// <summary>
        /// True when the known version differs from the target, when the model differs, or on
        /// Update when the same model passes FilterFailedInstruments. It is also true when the side
        /// was flagged as in update progress. Example: version 1.2, target 1.3 and the same model
        /// gives true.
        /// </summary>
        private Boolean IsUpgradeAvailableDependingOnVersionAndModel(HiFirmwareInformationData instrument)
        {
            return (instrument.CurrentVersion != GetLocalizedString(
                        "String.FirmwareUpgrade.HiUpgrade.NotAvailable") &&
                    instrument.CurrentVersion != this.selectedPricePoint.SoftwareRevisionString) ||
                   instrument.InstrumentModel != this.selectedPricePoint.InternalInstrumentModel ||
                   (CurrentStep == DemoFlexWizardStep.Update &&
                    instrument.InstrumentModel == this.selectedPricePoint.InternalInstrumentModel &&
                    FilterFailedInstruments(new[] { instrument }).Any()) ||
                   IsInUpdateProgress.Value(instrument.Side);
        }

        /// <summary>
        /// Four errors map to their own message keys; two others reuse the stall key; any other
        /// error uses the connection-failed key.
        /// </summary>
        private String MapInstrumentUpgradeErrorToHiProgressAdditionalInfoStringKey(UpgradeError upgradeError, StrictSide side)
        {
            switch (upgradeError)
            {
                case UpgradeError.ConnectionFailed:
                case UpgradeError.TargetVersionIsLower:
                case UpgradeError.TargetVersionIsIdentical:
                case UpgradeError.StallError:
                {
                    return $"String.DemoManager.Wizard.ProgressInfo.UpdateFailed.{upgradeError}";
                }
                case UpgradeError.InternalSunbirdError:
                case UpgradeError.NotImplementedFirmwareUpdateError:
                {
                    return $"String.DemoManager.Wizard.ProgressInfo.UpdateFailed.{UpgradeError.StallError}";
                }
                default:
                    return $"String.DemoManager.Wizard.ProgressInfo.UpdateFailed.{UpgradeError.ConnectionFailed}";
            }
        }

        /// <summary>
        /// True only for a non-null snapshot with at least one instrument.
        /// </summary>
        private Boolean HasPreviouslyDetectedInstruments()
        {
            return this.previouslyDetectedInstruments != null && this.previouslyDetectedInstruments.Any();
        }
    }
}
