/*
 * Exposes firmware-update commands, views and a notification tile for instruments and accessories
 * as one shared module. The base class calls the overrides InitializeFirmwareUpgrader,
 * RegisterViews and SubscribeToEvents to set things up. Detected instrument data passed to the
 * force-launch methods waits in pendingDetectedHiInfos. A view factory callback or an "IfNeeded"
 * command reads it and clears it once navigation reaches the target view, and it is also cleared
 * when the current view refuses to close. Connection, selection and availability events reset
 * per-side availability, request new checks, refresh the tile and re-evaluate command states.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.NotificationCenter;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.DeviceFirmwareUpgrade;
using Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade;
using Galmeria.Phoenix.CommonUI.Support.HiFirmwareUpgrade;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.FirmwareUpgrade;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.MenuAndToolBarCommands
{
    /// <summary>
    /// Exported under both interfaces as a singleton, so every consumer shares one
    /// pendingDetectedHiInfos and one set of command instances.
    /// </summary>
    [Export(typeof(IPhoenixModule), typeof(IHattoriIntegration), IsSingleton = true)]
    public class HattoriIntegration : HattoriIntegrationBase, IHattoriIntegration
    {
        private readonly Lazy<IViewController> viewController;
        private readonly Lazy<IConnectManager> connectManager;
        private readonly Lazy<IKnowConnectedSides> connectedSidesInfo;
        private readonly Lazy<INotificationCenter> notificationCenter;
        private readonly Lazy<IUsageLoggingCommon> usageLogging;
        private readonly Lazy<IDemoFlexForceUpdateRequestedCondition> demoFlexForceUpdateRequestedCondition;

        /// <summary>
        /// Panel view ids for the non-toggled FirmwareUpgradeView host dialog; the single entry
        /// matches the HiFirmwareUpgradeView id registered in RegisterViews.
        /// </summary>
        internal static readonly string[] InstrumentUpdateViews = { "HiFirmwareUpgradeView" };

        /// <summary>
        /// Compared with NavigationControl.Task and looked for in
        /// CanDeactivateActiveViewResultEvent.StatesToEnter to tell whether navigation is at, or
        /// heading to, the instrument updater.
        /// </summary>
        private const string InstrumentUpdaterStateId = "InstrumentUpdater";
        private const string HattoriStringPrefix = "String.MenuAndToolBar.Hattori.";
        private const string FirmwareUpgradeAvailableId = "FirmwareUpgradeAvailableNotification";

        /// <summary>
        /// Looked up in InitializeFirmwareUpgrader and null before it runs, which is why
        /// CanExecuteLaunchFirmwareUpdater checks it first.
        /// </summary>
        private IPhoenixCommand toInstrumentUpdaterCommand;
        private UICommand forceLaunchHattoriCommand;
        /// <summary>
        /// When true, the next ConnectCompletedEvent for the current session opens the updater
        /// tool, provided no abort status is present, and then clears the flag.
        /// </summary>
        private bool launchHattoriWhenConnectFlowAborted;
        /// <summary>
        /// One-shot handoff of detected instrument data to whichever view or command opens next;
        /// null means no pending request, and it also decides CanExecute for both "IfNeeded"
        /// commands.
        /// </summary>
        private Sideable<IInstrumentData> pendingDetectedHiInfos;

        protected override string[] ViewsToCloseBeforeInstrumentUpgrade => new[] { "VerifitView", "AutoFitView" };

        /// <summary>
        /// Stores only the Lazy wrappers and resolves nothing, so construction does not force its
        /// dependencies to be created. When logging is absent, logging?.Value hands null to the
        /// base. The same viewController lazy is stored both in the private field and in the
        /// ViewController property.
        /// </summary>
        [ImportingConstructor]
        public HattoriIntegration(Lazy<IViewController> viewController,
                                Lazy<IMenuAndToolBarCommandManager> commandManager,
                                Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
                                Lazy<IFirmwareUpgradeInformationProvider> firmwareUpgradeInformationProvider,
                                Lazy<IConnectManager> connectManager,
                                Lazy<IKnowConnectedSides> connectedSidesInfo,
                                Lazy<ITemporarySessionManager> temporarySessionManager,
                                Lazy<IFittingSupport> fittingSupport,
                                Lazy<ISelectionSupport> selectionSupport,
                                Lazy<INavigationControl> navigationControl,
                                Lazy<IActiveViewProvider> activeViewProvider,
                                Lazy<INotificationCenter> notificationCenter,
                                Lazy<IUsageLoggingCommon> usageLogging,
                                Lazy<IDemoFlexForceUpdateRequestedCondition> demoFlexForceUpdateRequestedCondition,
                                IModuleSupport moduleSupport,
                                Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
                                Lazy<IPreferenceManager> preferenceManager,
                                [Instance(IsOptional = true)] Lazy<ILogging<HattoriIntegration>> logging = null)
            : base(viewController, commandManager, fittingSupport, selectionSupport, moduleSupport, remoteAssistanceStatus, preferenceManager, logging?.Value)
        {
            this.viewController = viewController;
            InstrumentSelectionManager = instrumentSelectionManager;
            FirmwareUpgradeInformationProvider = firmwareUpgradeInformationProvider;
            this.connectManager = connectManager;
            ViewController = viewController;
            this.connectedSidesInfo = connectedSidesInfo;
            TemporarySessionManager = temporarySessionManager;
            NavigationControl = navigationControl;
            ActiveViewProvider = activeViewProvider;
            this.notificationCenter = notificationCenter;
            this.usageLogging = usageLogging;
            this.demoFlexForceUpdateRequestedCondition = demoFlexForceUpdateRequestedCondition;
        }

        /// <summary>
        /// Closes blocking views, stores the detected data, then either opens the upgrade view
        /// straight away or navigates to the updater tool first.
        /// </summary>
        public async Task ForceLaunchInstrumentFirmwareUpdater(Sideable<IInstrumentData> hiInfos)
        {
            if (!await CloseTransitionBlockingViews())
            {
                this.Log().Debug("Navigation to InstrumentFirmwareUpdater is terminated. It was not possible to close blocking dialogs.");
                return;
            }

            // Stored only after the blocking views have closed, so an attempt that stops early
            // never leaves detected data behind for a later, unrelated launch.
            pendingDetectedHiInfos = hiInfos;

            // While the QuickTools overlay is active the upgrade view is opened in place.
            // Otherwise navigation goes through the InstrumentUpdater state.
            if (IsQuickToolsOpen)
            {
                await ExecuteActivateInstrumentUpgradeView();
            }
            else
            {
                await OpenFirmwareUpgradeToolAndInstrumentUpdaterDialog();
            }
        }

        /// <summary>
        /// Same close-then-store pattern as the instrument updater, but the target is the DemoFlex
        /// wizard hosted under DemoManagerView.
        /// </summary>
        public async Task ForceLaunchDemoFlexWizard(Sideable<IInstrumentData> hiInfos)
        {
            if (!await CloseTransitionBlockingViews())
            {
                this.Log().Debug("Navigation to DemoManager is terminated. It was not possible to close blocking dialogs.");
                return;
            }

            pendingDetectedHiInfos = hiInfos;

            // If DemoManagerView is already active, the wizard opens now and consumes the pending
            // data. Otherwise the condition is enabled and To_DemoManager navigates there, leaving
            // the data pending; that keeps the LaunchDemoFlexWizardIfNeeded command enabled.
            if (viewController.Value.IsInActiveViews("DemoManagerView"))
            {
                ExecuteLaunchDemoFlexWizardIfNeeded(null);
            }
            else
            {
                demoFlexForceUpdateRequestedCondition.Value.Enable();
                GetCommand("To_DemoManager").Execute(null);
            }
        }

        /// <summary>
        /// Both conditions must be false: no remote fitting and no offline preferred update mode.
        /// </summary>
        public bool CanForceLaunchDemoFlexWizard()
        {
            return !IsRemoteFittingEnabled() && !IsOfflinePreferredUpdateModeSelected();
        }

        public bool CanUpdateOnlyOneSide()
        {
            return OneSideUpdatePossible;
        }

        protected override void InitializeFirmwareUpgrader()
        {
            toInstrumentUpdaterCommand = GetCommand("To_InstrumentUpdater");

            // The normal launch is enabled only when an update is available. The force variant
            // below shares the same execute action but passes true to bypass both the update and
            // session checks.
            LaunchHattoriCommand = CreateCommand("MenuAndToolBar.Hattori.Launch", ExecuteLaunchFirmwareUpdaterTool, () => CanExecuteLaunchFirmwareUpdater(false), () => IsAvailable("MenuAndToolBar.Hattori.Launch"));
            LaunchHattoriCommand.LabelKey = HattoriStringPrefix + "UpgradeInstrument.Label";
            RegisterCommand(LaunchHattoriCommand);

            forceLaunchHattoriCommand = CreateCommand("MenuAndToolBar.Hattori.ForceLaunch", ExecuteLaunchFirmwareUpdaterTool, () => CanExecuteLaunchFirmwareUpdater(true), () => IsAvailable("MenuAndToolBar.Hattori.ForceLaunch"));
            forceLaunchHattoriCommand.RegisterCanExecute(toInstrumentUpdaterCommand);
            RegisterCommand(forceLaunchHattoriCommand);

            LaunchAccessoryUpdaterCommand = CreateCommand("Launch_AccessoryUpdater", new Action(ExecuteLaunchAccessoryUpdater), new Func<bool>(CanExecuteLaunchAccessoryUpdater), null);
            RegisterCommand(LaunchAccessoryUpdaterCommand);

            // Any change in whether navigation to the updater is allowed re-evaluates all three
            // commands, because CanExecuteLaunchFirmwareUpdater reads that command's CanExecute.
            toInstrumentUpdaterCommand.CanExecuteChanged += (sender, e) => RefreshCommandsStates();

            // These two commands are registered by id only, with no UI binding here. Each is
            // enabled only while pendingDetectedHiInfos is set.
            RegisterCommand(new PhoenixCommand(ExecuteLaunchInstrumentFirmwareDialogIfNeeded, _ => pendingDetectedHiInfos != null) { Id = "LaunchInstrumentUpdaterDialogIfNeeded" });
            RegisterCommand(new PhoenixCommand(ExecuteLaunchDemoFlexWizardIfNeeded, _ => pendingDetectedHiInfos != null) { Id = "LaunchDemoFlexWizardIfNeeded" });
        }

        protected override void RegisterViews()
        {
            // The feature toggle selects between two view sets with matching view ids. The toggled
            // set moves the instrument wizard into BigModalWindowRegion and gives the accessory
            // host an explicit Update command.
            if (IsFeatureEnabled(FeatureName.CommonDeviceFirmwareUpgradeCosmos))
            {
                RegisterViewFactory<DeviceFirmwareUpgradeView, ConnectClipFirmwareUpgradeViewModel>("ConnectClipFirmwareUpgradeView", "MainRegion", ConfigureDeviceFirmwareUpgradeZENTATRAResources);
                RegisterViewFactory<DeviceFirmwareUpgradeView, TvAdapterFirmwareUpgradeViewModel>("TvAdapterFirmwareUpgradeView", "MainRegion", ConfigureDeviceFirmwareUpgradeZENTATRAResources);
                RegisterViewFactory<ReleaseNotesView, ReleaseNotesGenieViewModel>("ReleaseNotesView", "ModalDialogRegion");
                // The callback copies the serial numbers and the per-side infos into the new view
                // model, then clears the pending field, so only one view instance receives the
                // data.
                RegisterViewFactory<HiFirmwareUpgradeWizardView, HiFirmwareUpgradeWizardViewModel>("FirmwareUpgradeView", "BigModalWindowRegion", vm => { vm.DetectedSerialNumbers = pendingDetectedHiInfos?.Select(x => x.SerialNumber); vm.HiInfos = pendingDetectedHiInfos?.Select(x => x); pendingDetectedHiInfos = null; });
                // The host's Update command forwards to the selected panel through Update and
                // CanUpdate below; IsPreferred marks it as the dialog's preferred command.
                RegisterViewFactory<FirmwareUpgradeHostView, FirmwareUpgradeHostViewModel>("AccessoryUpgradeView", "ModalDialogRegion", vm => { vm.PanelsViews = AccessoryUpdateViews; vm.SettableHelpId = "Help.6C_AccessoryUpdater"; vm.CloseSeverity = Severity.None; vm.UpdateCommand = new UICommand(() => Update(vm), () => CanUpdate(vm)) { Id = "Update", LabelKey = "String.Common.Command.Update.Label", IsPreferred = true }; vm.Commands.Add(vm.UpdateCommand); });
            }
            else
            {
                RegisterViewFactory<DeviceFirmwareUpgradeOldView, ConnectClipFirmwareUpgradeViewModel>("ConnectClipFirmwareUpgradeView", "MainRegion", ConfigureDeviceFirmwareUpgradeResources);
                RegisterViewFactory<DeviceFirmwareUpgradeOldView, TvAdapterFirmwareUpgradeViewModel>("TvAdapterFirmwareUpgradeView", "MainRegion", ConfigureDeviceFirmwareUpgradeResources);
                RegisterViewFactory<ReleaseNotesOldView, ReleaseNotesGenieViewModel>("ReleaseNotesView", "ModalDialogRegion");
                // The non-toggled instrument view receives serial numbers only, not the full
                // infos, and also clears the pending field.
                RegisterViewFactory<HiFirmwareUpgradeView, HiFirmwareUpgradeViewModel>("HiFirmwareUpgradeView", "MainRegion", vm => { vm.DetectedSerialNumbers = pendingDetectedHiInfos?.Select(x => x.SerialNumber); pendingDetectedHiInfos = null; });
                // Here FirmwareUpgradeView is a modal host dialog whose single panel is
                // HiFirmwareUpgradeView, unlike the wizard registered under the same id above.
                RegisterViewFactory<FirmwareUpgradeHostOldView, FirmwareUpgradeHostViewModel>("FirmwareUpgradeView", "ModalDialogRegion", vm => { vm.PanelsViews = InstrumentUpdateViews; vm.SettableHelpId = "Help.6B_InstrumentUpdater"; vm.CloseSeverity = Severity.None; });
                RegisterViewFactory<FirmwareUpgradeHostOldView, FirmwareUpgradeHostViewModel>("AccessoryUpgradeView", "ModalDialogRegion", vm => { vm.PanelsViews = AccessoryUpdateViews; vm.SettableHelpId = "Help.6C_AccessoryUpdater"; vm.CloseSeverity = Severity.None; });
            }
        }

        protected override void SubscribeToEvents()
        {
            // Base subscriptions come first. All handlers added here run on the main thread, so
            // UI-bound state is touched on one thread.
            base.SubscribeToEvents();
            SubscribeToEvent<ToolBarCommandsRequerySuggestedEvent>(OnToolBarCommandsRequerySuggested, EventThread.Main);
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged, EventThread.Main);
            SubscribeToEvent<ConnectCompletedEvent>(OnConnectCompletedEvent, EventThread.Main);
            SubscribeToEvent<FirmwareUpgradeAvailabilityChangedEvent>(OnInstrumentFirmwareUpgradeAvailable, EventThread.Main);
            SubscribeToEvent<SelectionChangedEvent>(OnSelectionChanged, EventThread.Main);
        }

        /// <summary>
        /// Clears pending data before navigating, so a manual launch never opens the dialog with
        /// instruments detected for an earlier forced request.
        /// </summary>
        private void ExecuteLaunchFirmwareUpdaterTool()
        {
            LoggingExtensions.PerformanceAreasLogging?.OnLaunchFirmwareUpdaterToolExecuted();
            pendingDetectedHiInfos = null;
            toInstrumentUpdaterCommand.Execute(null);
        }

        /// <summary>
        /// With forceUpdate=true, the result needs only a non-null command and remote assistance
        /// disabled. With forceUpdate=false it also needs a defined session or an executable
        /// navigation command, plus an available update; for example, with a session and no update
        /// the result is false.
        /// </summary>
        private bool CanExecuteLaunchFirmwareUpdater(bool forceUpdate)
        {
            return toInstrumentUpdaterCommand != null
                && (EvaluateCondition("SessionDefined") || toInstrumentUpdaterCommand.CanExecute(null) || forceUpdate) && EvaluateCondition("RemoteAssistanceDisabled")
                && (IsUpdateAvailable() || forceUpdate);
        }

        private void ExecuteLaunchAccessoryUpdater()
        {
            ViewController.Value.ActivateView("AccessoryUpgradeView");
        }

        /// <summary>
        /// Disabled while the active view reports busy or while remote assistance is active.
        /// </summary>
        private bool CanExecuteLaunchAccessoryUpdater()
        {
            return !ViewController.Value.IsActiveViewBusy() && EvaluateCondition("RemoteAssistanceDisabled");
        }

        /// <summary>
        /// Already in the InstrumentUpdater state, the dialog opens directly. Otherwise the handler
        /// subscribes before navigation is executed, so the outcome of this navigation attempt is
        /// seen.
        /// </summary>
        private async Task OpenFirmwareUpgradeToolAndInstrumentUpdaterDialog()
        {
            this.Log().Debug("Requested to open Firmware Updater tool and Instrument Updater dialog on top of it.");

            if (NavigationControl.Value.Task == InstrumentUpdaterStateId)
            {
                await ExecuteLaunchInstrumentFirmwareDialog();
            }
            else
            {
                SubscribeToEvent<CanDeactivateActiveViewResultEvent>(OnCanDeactivateActiveViewResult, EventThread.Main);
                toInstrumentUpdaterCommand.Execute(null);
            }
        }

        /// <summary>
        /// Unsubscribes only for results that involve the InstrumentUpdater state; other
        /// transitions are ignored and the subscription stays. If the view closes, pending data is
        /// left for the factory callback or the IfNeeded command to consume.
        /// </summary>
        private void OnCanDeactivateActiveViewResult(CanDeactivateActiveViewResultEvent e)
        {
            if (e.StatesToEnter.Contains(InstrumentUpdaterStateId))
            {
                UnsubscribeFromEvent<CanDeactivateActiveViewResultEvent>(OnCanDeactivateActiveViewResult);

                if (!e.CanDeactivateView)
                {
                    this.Log().Debug("Current view refuse to close, hence we need to clear pending instrument updater request");
                    pendingDetectedHiInfos = null;
                }
            }
        }

        /// <summary>
        /// async void because it serves as a PhoenixCommand delegate, so the caller cannot await
        /// it. Pending data is cleared only after the dialog activation finishes.
        /// </summary>
        private async void ExecuteLaunchInstrumentFirmwareDialogIfNeeded(object arg)
        {
            if (pendingDetectedHiInfos != null)
            {
                this.Log().Debug("Automatic launch of Instrument Updater dialog");
                await ExecuteLaunchInstrumentFirmwareDialog();
                pendingDetectedHiInfos = null;
            }
            else
            {
                this.Log().Debug("NO pending request to automatically launch instrument updater.");
            }
        }

        /// <summary>
        /// Turns the pending per-side infos into per-side InstrumentKeys; a side with no info gets
        /// a null key. pendingDetectedHiInfos must be non-null here, and it is cleared after the
        /// wizard is activated.
        /// </summary>
        private void ExecuteLaunchDemoFlexWizardIfNeeded(object arg)
        {
            usageLogging.Value.LogDemoFlexWizardForceOpened();
            var instrumentKeys = new Sideable<InstrumentKey> { Left = pendingDetectedHiInfos.Left?.InstrumentKey, Right = pendingDetectedHiInfos.Right?.InstrumentKey };
            ViewController.Value.ActivateView("DemoFlexWizardView", null, instrumentKeys);
            pendingDetectedHiInfos = null;
        }

        /// <summary>
        /// The toggled path activates synchronously. The non-toggled path awaits ActivateViewAsync,
        /// so callers resume only after that activation completes.
        /// </summary>
        private async Task ExecuteActivateInstrumentUpgradeView()
        {
            if (IsFeatureEnabled(FeatureName.CommonDeviceFirmwareUpgradeCosmos))
            {
                ViewController.Value.ActivateView("FirmwareUpgradeView");
            }
            else
            {
                await ViewController.Value.ActivateViewAsync("FirmwareUpgradeView");
            }
        }

        /// <summary>
        /// HattoriLaunchExecutedEvent is published only after activation returns, so subscribers
        /// observe it after the view has been requested.
        /// </summary>
        private async Task ExecuteLaunchInstrumentFirmwareDialog()
        {
            await ExecuteActivateInstrumentUpgradeView();
            PublishEvent(new HattoriLaunchExecutedEvent());
        }

        /// <summary>
        /// Must run after InitializeFirmwareUpgrader has assigned all three commands. It is called
        /// from command, toolbar, connection and availability handlers.
        /// </summary>
        private void RefreshCommandsStates()
        {
            this.LaunchHattoriCommand.Refresh();
            this.forceLaunchHattoriCommand.Refresh();
            this.LaunchAccessoryUpdaterCommand.Refresh();
        }

        /// <summary>
        /// Example: Left stays connected and Right connects, so the changed sides are {Right}.
        /// OneSideUpdatePossible is reset, Right's availability is set to false, the tile is
        /// updated, and a check is requested for Right only.
        /// </summary>
        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            ConnectedSides = e.NewSides.ToArray();

            var newlyConnectedSides = e.NewlyConnectedSides();
            var newlyDisconnectedSides = e.NewlyDisconnectedSides();
            var changedSides = newlyConnectedSides.Union(newlyDisconnectedSides).ToList();

            // Any connect or disconnect on either side invalidates a previous one-side update
            // decision.
            if (changedSides.Any())
            {
                OneSideUpdatePossible = false;
            }

            foreach (var side in changedSides)
            {
                FirmwareUpgradeAvailable.Assign(side, false);
            }

            // Runs after availability is cleared, so a tile for a side that just changed is
            // withdrawn or narrowed before new checks are requested.
            UpdateNotification();

            // Only newly connected sides are checked; disconnected sides keep the false
            // availability set above.
            foreach (var side in newlyConnectedSides)
            {
                FirmwareUpgradeInformationProvider.Value.CheckForHIFirmwareUpgrade(FittingSupport.Value.SessionId, side);
            }

            RefreshCommandsStates();
        }

        private void OnConnectCompletedEvent(ConnectCompletedEvent e)
        {
            // Ignores completions for other fitting sessions, and ignores all completions unless a
            // launch was requested for after an aborted connect flow.
            if (e.FittingSessionId != FittingSupport.Value.SessionId || !launchHattoriWhenConnectFlowAborted)
            {
                return;
            }

            var connectInfo = connectManager.Value.GetConnectInfo(e.FittingSessionId);
            // Launches only when neither abort status remains. Otherwise the flag stays set, so a
            // later completion for the same session can still trigger the launch.
            if (!connectInfo.IsInStatus(InstrumentConnectionStatus.ConnectAborting) && !connectInfo.IsInStatus(InstrumentConnectionStatus.DisconnectAborting))
            {
                launchHattoriWhenConnectFlowAborted = false;
                ExecuteLaunchFirmwareUpdaterTool();
            }
            else
            {
                this.Log().Error("Unexpected instrument status. Both instruments should be disconnected.");
            }
        }

        private void OnSelectionChanged(SelectionChangedEvent e)
        {
            // A selection change in the current session re-checks every connected side, not just
            // newly connected ones.
            if (e.FittingSessionId == FittingSupport.Value.SessionId)
            {
                foreach (var side in connectedSidesInfo.Value.ConnectedSides)
                {
                    FirmwareUpgradeInformationProvider.Value.CheckForHIFirmwareUpgrade(FittingSupport.Value.SessionId, side);
                }
            }
        }

        private void OnToolBarCommandsRequerySuggested(ToolBarCommandsRequerySuggestedEvent obj)
        {
            RefreshCommandsStates();
        }

        private void UpdateNotification()
        {
            // Queued on the dispatcher at Normal priority, so IsUpdateAvailable is evaluated when
            // the work item runs, not when UpdateNotification is called.
            BeginInvoke(() =>
            {
                if (IsUpdateAvailable())
                {
                    // The tile carries the per-side availability and uses LaunchHattoriCommand as
                    // its action; the fixed id lets the else branch remove it later.
                    var notification = new NotificationRequest(FirmwareUpgradeAvailableId, $"{HattoriStringPrefix}UpgradeInstrument.TileHeader", $"{HattoriStringPrefix}UpgradeInstrument.TileDescription", FirmwareUpgradeAvailable, LaunchHattoriCommand);
                    notificationCenter.Value.PushNotification(notification);
                }
                else
                {
                    notificationCenter.Value.RemoveNotification(FirmwareUpgradeAvailableId);
                }
            },
            DispatcherPriority.Normal);
        }

        private void OnInstrumentFirmwareUpgradeAvailable(FirmwareUpgradeAvailabilityChangedEvent e)
        {
            // Availability is updated first, so the notification and the command refresh that
            // follow read the new values.
            HandleFirmwareUpgradeAvailable(e);

            UpdateNotification();
            RefreshCommandsStates();
        }

        /// <summary>
        /// Compared by exact overlay id; any other overlay, or none, counts as closed.
        /// </summary>
        private bool IsQuickToolsOpen => NavigationControl.Value.ActiveOverlay == "QuickToolsView";

        /// <summary>
        /// Sets the common ZENTATRA string and graphic keys, then fills in the device-specific
        /// prefix, automation id and header graphic by view-model type.
        /// </summary>
        private static void ConfigureDeviceFirmwareUpgradeZENTATRAResources(DeviceFirmwareUpgradeViewModelBase vm)
        {
            vm.ResourcesConfig = new DeviceFirmwareUpgradeResourcesConfig
            {
                UpgradeSucceededStringKey = "String.ZENTATRA.FirmwareUpgrade.UpgradeSucceeded",
                UpgradeFailedStringKey = "String.ZENTATRA.FirmwareUpgrade.UpgradeFailed",
                UpgradeAvailableEstimatedTimeStringKey = "String.ZENTATRA.FirmwareUpgrade.Device.UpdateAvailableEstimatedTime.Format(Time)",
                InternetConnectivityErrorStringKey = "String.ZENTATRA.FirmwareUpgrade.StatusMessage.InternetConnectivity",
                TotalEstimatedTimeFormattedStringKey = "String.ZENTATRA.FirmwareUpgrade.Device.TotalEstimatedTime",
                UpgradeSucceededGraphicKey = "Private.Indicator.Success",
                UpgradeFailedGraphicKey = "Private.Indicator.Attention"
            };

            switch (vm)
            {
                case ConnectClipFirmwareUpgradeViewModel _:
                    vm.ResourcesConfig.FinishedStatusPrefix = "String.FirmwareUpgrade.Ac.ZENTATRA.";
                    // nameof yields the enum member name as text, so the automation id is
                    // "AudioClip" here and "TvAdapter" below.
                    vm.ResourcesConfig.DeviceTabAutomationId = nameof(CosmosDeviceType.AudioClip);
                    vm.HeaderGraphicKey = "AudioClip";
                    break;
                case TvAdapterFirmwareUpgradeViewModel _:
                    vm.ResourcesConfig.FinishedStatusPrefix = "String.FirmwareUpgrade.Tva.ZENTATRA.";
                    vm.ResourcesConfig.DeviceTabAutomationId = nameof(CosmosDeviceType.TvAdapter);
                    vm.HeaderGraphicKey = "TVBox";
                    break;
                // Any other view-model type gets empty strings, not leftover values.
                default:
                    vm.ResourcesConfig.FinishedStatusPrefix = string.Empty;
                    vm.ResourcesConfig.DeviceTabAutomationId = string.Empty;
                    vm.HeaderGraphicKey = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Non-toggled resources choose device-specific keys through chained type tests; a type
        /// that matches neither gets empty strings for the connectivity key and the finished
        /// prefix.
        /// </summary>
        private static void ConfigureDeviceFirmwareUpgradeResources(DeviceFirmwareUpgradeViewModelBase vm)
        {
            vm.ResourcesConfig = new DeviceFirmwareUpgradeResourcesConfig
            {
                UpgradeSucceededStringKey = "String.FirmwareUpgrade.UpgradeSucceeded",
                UpgradeFailedStringKey = "String.FirmwareUpgrade.UpgradeFailed",
                UpgradeAvailableEstimatedTimeStringKey = "String.FirmwareUpgrade.UpdateAvailableEstimatedTime.Format(Time)",
                InternetConnectivityErrorStringKey = vm is ConnectClipFirmwareUpgradeViewModel ? "String.FirmwareUpgrade.Ac.StatusMessage.InternetConnectivity" : vm is TvAdapterFirmwareUpgradeViewModel ? "String.FirmwareUpgrade.Tva.StatusMessage.InternetConnectivity" : string.Empty,
                TotalEstimatedTimeFormattedStringKey = "String.FirmwareUpgrade.Device.TotalEstimatedTime",
                FinishedStatusPrefix = vm is ConnectClipFirmwareUpgradeViewModel ? "String.FirmwareUpgrade.Ac." : vm is TvAdapterFirmwareUpgradeViewModel ? "String.FirmwareUpgrade.Tva." : string.Empty,
                UpgradeSucceededGraphicKey = "Path.FirmwareUpgrader.UpgradeDoneOK",
                UpgradeFailedGraphicKey = "Path.FirmwareUpgrader.UpgradeDoneWarning"
            };
        }

        /// <summary>
        /// Forwards to the selected panel's own UpdateCommand. It does nothing when no panel is
        /// selected or the panel's view model is not a device upgrade view model.
        /// </summary>
        private static void Update(FirmwareUpgradeHostViewModel vm)
        {
            if (vm.SelectedPanel?.ViewModel is DeviceFirmwareUpgradeViewModelBase viewModel)
            {
                viewModel.UpdateCommand.Execute(null);
            }
        }

        /// <summary>
        /// Refreshes the total estimated time every time it is queried, as a side effect of
        /// CanExecute. Returns false when no panel is selected or the panel's view model is not a
        /// device upgrade view model.
        /// </summary>
        private static bool CanUpdate(FirmwareUpgradeHostViewModel vm)
        {
            vm.RefreshTotalEstimatedTime();

            return vm.SelectedPanel?.ViewModel is DeviceFirmwareUpgradeViewModelBase viewModel && viewModel.UpdateCommand.CanExecute(null);
        }
    }
}
