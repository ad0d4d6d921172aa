/*
 * Lets the user edit acoustic options in a temporary fitting session owned by Acoustics, then
 * carries them over to the real session (the fitting support's session). Reinitialize stores the
 * active session's acoustics in initialAcoustics. Later events compare the current acoustics with
 * that snapshot to decide whether to show the in-situ audiometry warning and which sides to
 * represcribe. While the drop-down panel is expanded on its default view, a silent subscription to
 * the represcription module collects suggested cases into requestedReprescription. When the panel
 * collapses or closing is confirmed, ApplyChangesAndReprescribe may ask to disconnect
 * online-piloting instruments, then copies the acoustics or asks the user to represcribe. Each
 * outcome ends by suggesting that the temporary session be closed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Application.BusinessTierFacade;
// using Galmeria.Phoenix.CommonUI.InstrumentHazardsWarningProcessor; // no part holds it; the interface is 174's CommonUI.Support one
using Galmeria.Phoenix.CommonUI.Support.InSituAudiometry;
// using Galmeria.Phoenix.CommonUI.TemporarySessionManager; // no part holds it; the interface is 174's CommonUI.Support one
using Galmeria.Phoenix.UsageLogging;

namespace Galmeria.Phoenix.CommonUI.Support.AcousticsPanel
{
    [Export(typeof(AcousticsViewModel), IsSingleton = false)]
    public class AcousticsViewModel : PhoenixViewModelBase, ILoggable
    {
        #region Fields

        /// <summary>
        /// Serializes ApplyChangesAndReprescribe. It is reached from ConfirmClosing, from the apply
        /// command, and from OnDropDownPanelStateChanging, which is subscribed on the background
        /// thread.
        /// </summary>
        private readonly object lockObject = new object();
        private readonly Lazy<BusinessLogic.AcousticsManager.IAcousticsManager> acousticsManager;
        private readonly Lazy<IDropDownPanelViewController> dropDownPanelViewController;
        private readonly Lazy<IInstrumentHazardsWarningProcessor> instrumentHazardsWarningProcessor;

        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;

        private readonly Lazy<ISelectionSupport> selectionSupport;

        private readonly Lazy<INavigationManager> navigationManager;

        private readonly Lazy<IFittingSupport> fittingSupport;

        private readonly Lazy<IAcousticsChangeSupport> acousticsChangeSupport;
        private readonly Lazy<INavigationControl> navigationControl;

        private readonly Lazy<IInSituWarningManager> insituWarningManager;
        private readonly Lazy<IUsageLoggingCommon> usageLoggingCommon;
        private readonly Lazy<IReprescriptionModule> represcriptionModule;
        private readonly Lazy<IConnectManager> connectManager;
        private readonly Lazy<IConfirmationService> confirmationService;
        /// <summary>
        /// The pending merged ProcedureImitation case built by SetReprescriptionRequest; null means
        /// no represcription is pending. It is cleared by Reinitialize, by per-side cancellation
        /// once both sides are empty, and after AskUserToReprescribeSettings finishes.
        /// </summary>
        private ReprescriptionCase requestedReprescription;
        /// <summary>
        /// Set by CleanupAfterClosing so that a late requery event no longer reinitializes the
        /// snapshot.
        /// </summary>
        private bool closingTool;
        /// <summary>
        /// Baseline taken by Reinitialize from the active session; DetermineChangeType compares the
        /// current acoustics against it, side by side.
        /// </summary>
        private Sideable<AcousticOption[]> initialAcoustics;

        /// <summary>
        /// True from a collapse in DropDownPanelStateChanging until DropDownPanelStateChanged
        /// arrives, so IsDropDownClosingOrClosed already reports closed while the collapse is still
        /// in progress.
        /// </summary>
        private bool isDropDownClosing;

        /// <summary>
        /// Set when the user cancels the represcribe dialog. ApplyAcousticsToRealSession clears it,
        /// waits on the queues, and aborts if it was set again meanwhile.
        /// </summary>
        private bool represcriptionCanceled;

        /// <summary>
        /// True only while the disconnect confirmation is shown; OnReprescriptionSuggested does not
        /// open the represcribe dialog on top of it.
        /// </summary>
        private bool isShowingDisconnectDialog;

        /// <summary>
        /// Keeps Subscribe and Unsubscribe paired, so repeated expand and default-view events do
        /// not register the subscriber twice.
        /// </summary>
        private bool isSubscribedToReprescriptionModule;

        /// <summary>
        /// Null when the optional logging import was not supplied.
        /// </summary>
        public ILogging Logging => logging?.Value;

        private readonly Lazy<ILogging<AcousticsViewModel>> logging;

        /// <summary>
        /// Reentrancy guard: a suggestion arriving while the represcribe dialog is open does not
        /// open a second one.
        /// </summary>
        private bool askingUserToReprescribe;
        #endregion Fields

        #region Constructor

        /// <summary>
        /// Only stores the lazy dependencies; none is resolved until first used.
        /// </summary>
        [ImportingConstructor]
        public AcousticsViewModel(
            Lazy<BusinessLogic.AcousticsManager.IAcousticsManager> acousticsManager,
            Lazy<IDropDownPanelViewController> dropDownPanelViewController,
            Lazy<IInstrumentHazardsWarningProcessor> instrumentHazardsWarningProcessor,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<INavigationManager> navigationManager,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IAcousticsChangeSupport> acousticsChangeSupport,
            IViewModelSupport viewModelSupport,
            Lazy<INavigationControl> navigationControl,
            Lazy<IInSituWarningManager> insituWarningManager,
            Lazy<IUsageLoggingCommon> usageLoggingCommon,
            Lazy<IConnectManager> connectManager,
            Lazy<IConfirmationService> confirmationService,
            Lazy<IReprescriptionModule> represcriptionModule,
            [Instance(IsOptional = true)] Lazy<ILogging<AcousticsViewModel>> logging = null)
            : base(viewModelSupport)
        {
            this.logging = logging;
            this.acousticsManager = acousticsManager;
            this.dropDownPanelViewController = dropDownPanelViewController;
            this.instrumentHazardsWarningProcessor = instrumentHazardsWarningProcessor;
            this.selectionSupport = selectionSupport;
            this.temporarySessionManager = temporarySessionManager;
            this.navigationManager = navigationManager;
            this.fittingSupport = fittingSupport;
            this.acousticsChangeSupport = acousticsChangeSupport;
            this.navigationControl = navigationControl;
            this.insituWarningManager = insituWarningManager;
            this.usageLoggingCommon = usageLoggingCommon;
            this.connectManager = connectManager;
            this.confirmationService = confirmationService;
            this.represcriptionModule = represcriptionModule;
        }

        #endregion

        /// <summary>
        /// Created in AddCommands; it asks the drop-down controller to collapse, which in turn
        /// raises the state-changing event that applies the changes.
        /// </summary>
        public UICommand CollapseDropDownPanelCommand
        {
            get => GetBackingValue<UICommand>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Runs ApplyAndPropagateChanges, the same path a collapse takes.
        /// </summary>
        public UICommand ApplyAndPropagateChangesCommand
        {
            get => GetBackingValue<UICommand>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Mirrors whether the navigation manager blocks the element "AcousticsView"; set in
        /// Initialize and kept current by OnNavigationManagerStateChanged.
        /// </summary>
        public bool IsEnabled
        {
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }

        /// <summary>
        /// The temporary session whose owner is in SessionOwners. Wherever it equals RealSessionId,
        /// the code skips copying acoustics and does not suggest closing a temporary session.
        /// </summary>
        protected override string ActiveFittingSessionId => temporarySessionManager.Value.GetFirstActiveSession(SessionOwners);

        private string RealSessionId => fittingSupport.Value.SessionId;

        #region Public Methods

        /// <summary>
        /// The snapshot is taken before IsEnabled is read, so the view model has a baseline as soon
        /// as it is usable.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Reinitialize();
            this.IsEnabled = !navigationManager.Value.IsElementBlocked("AcousticsView");
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Session, selection, navigation and acoustics events are handled on the main thread;
        /// session-ended and drop-down panel events arrive on the background thread.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            this.SubscribeToEvent<SessionDataLoadedEvent>(this.OnSessionDataLoaded, EventThread.MainThread);
            this.SubscribeToEvent<SelectionChangedEvent>(this.OnSelectionChanged, EventThread.MainThread);
            this.SubscribeToEvent<NavigationManagerStateChangedEvent>(this.OnNavigationManagerStateChanged, EventThread.MainThread);
            this.SubscribeToEvent<AcousticsChangedEvent>(this.OnAcousticsChanged, EventThread.MainThread);
            this.SubscribeToEvent<TemporarySessionEndedEvent>(OnTemporarySessionEnded, EventThread.BackgroundThread);
            this.SubscribeToEvent<DropDownPanelStateChangingEvent>(OnDropDownPanelStateChanging, EventThread.BackgroundThread);
            this.SubscribeToEvent<DropDownPanelStateChangedEvent>(OnDropDownPanelStateChanged, EventThread.BackgroundThread);
            this.SubscribeToEvent<DropDownPanelDefaultViewDisplayedEvent>(OnDropDownPanelDefaultViewDisplayed, EventThread.BackgroundThread);
            SubscribeToEvent<MeasuredFeedbackLimitRemovedEvent>(OnMeasuredLimitRemovedEvent, EventThread.MainThread);
        }

        /// <summary>
        /// Registers OnReprescriptionSuggested as a silent handler. The cause list is fixed at
        /// subscription time, so OnSelectionChanged resubscribes to rebuild it.
        /// </summary>
        private void SubscribeToReprescriptionModule()
        {
            if (isSubscribedToReprescriptionModule)
            {
                return;
            }

            // ProcedureImitation while in fine tuning, IndicatorDemonstration otherwise.
            // SetReprescriptionRequest keeps only ProcedureImitation cases from what it receives.
            var expectedReprescationCauses = fittingSupport.Value.IsInFineTuning
                ? new[] { ReprescriptionCause.ProcedureImitation }
                : new[] { ReprescriptionCause.IndicatorDemonstration };

            var subscription = new Subscription
            {
                Subscriber = Subscriber.ViewModel,
                ReprescriptionMethod = ReprescriptionMethod.Silent,
                KnownCauses = expectedReprescationCauses,
                HandledBySubscriber = OnReprescriptionSuggested
            };
            represcriptionModule.Value.Subscribe(subscription);
            isSubscribedToReprescriptionModule = true;
        }

        /// <summary>
        /// Unsubscription is by subscriber kind (ViewModel), not by the subscription object.
        /// </summary>
        private void UnsubscribeFromReprescriptionModule()
        {
            if (isSubscribedToReprescriptionModule)
            {
                represcriptionModule.Value.Unsubscribe(Subscriber.ViewModel);
                isSubscribedToReprescriptionModule = false;
            }
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            this.UnsubscribeFromEvent<SessionDataLoadedEvent>(this.OnSessionDataLoaded);
            this.UnsubscribeFromEvent<SelectionChangedEvent>(OnSelectionChanged);
            this.UnsubscribeFromEvent<NavigationManagerStateChangedEvent>(OnNavigationManagerStateChanged);
            this.UnsubscribeFromEvent<TemporarySessionEndedEvent>(OnTemporarySessionEnded);
            this.UnsubscribeFromEvent<AcousticsChangedEvent>(OnAcousticsChanged);
            this.UnsubscribeFromEvent<DropDownPanelStateChangingEvent>(OnDropDownPanelStateChanging);
            this.UnsubscribeFromEvent<DropDownPanelStateChangedEvent>(OnDropDownPanelStateChanged);
            this.UnsubscribeFromEvent<DropDownPanelDefaultViewDisplayedEvent>(OnDropDownPanelDefaultViewDisplayed);
            this.UnsubscribeFromEvent<MeasuredFeedbackLimitRemovedEvent>(OnMeasuredLimitRemovedEvent);
        }

        /// <summary>
        /// Builds both commands after the base commands are added.
        /// </summary>
        protected override void AddCommands()
        {
            base.AddCommands();

            this.CollapseDropDownPanelCommand = new UICommand(
                () =>
                {
                    this.dropDownPanelViewController.Value.CollapseDropDownPanel();
                })
            {
                GraphicKey = "Navigation.ChevronUp",
                DescriptionKey = "String.Acoustics.Command.CollapseDropDownPanel.Description",
            };

            this.ApplyAndPropagateChangesCommand = new UICommand(ApplyAndPropagateChanges);
        }

        /// <summary>
        /// The flag is set before base cleanup, so events raised during cleanup already see it.
        /// </summary>
        public override void CleanupAfterClosing()
        {
            this.closingTool = true;
            base.CleanupAfterClosing();
        }

        /// <summary>
        /// Applies changes only once the base class confirms. The return value is the base result,
        /// whatever the apply outcome.
        /// </summary>
        public override bool ConfirmClosing()
        {
            var closingConfirmed = base.ConfirmClosing();

            if (closingConfirmed)
            {
                ApplyChangesAndReprescribe();
            }

            return closingConfirmed;
        }

        /// <summary>
        /// Returns false only when the user picks Cancel in the disconnect dialog; in every other
        /// case, including when no dialog is needed, it returns true. A dialog is shown only if
        /// some side both uses a smart speaker fitting level that the current fitting-level option
        /// no longer contains and is opened in online piloting.
        /// </summary>
        private bool DisconnectInstrumentsIfNeeded(Sideable<ConnectInfo> connectInfo)
        {
            var result = true;
            var disconnectRequired = false;

            // With every instrument closed there is nothing to disconnect.
            var instrumentsAreNotConnected = connectInfo.All(x => x.ConnectionStatus == InstrumentConnectionStatus.Closed);

            if (instrumentsAreNotConnected)
            {
                return result;
            }

            // Lets queued work on the temporary session finish, so the acoustics read below are
            // current.
            TryExecuteCommand("WaitForPendingActionsInActionQueue", ActiveFittingSessionId);

            // The property pattern excludes instruments with no smart speaker data; any state
            // other than NotInUse counts as in use.
            var isOnlinePilotingInUse = selectionSupport.Value.Instruments.Any(x => x.SmartSpeakerModuleData is { State: not SmartSpeakerState.NotInUse });

            if (isOnlinePilotingInUse)
            {
                var currentAcoustics = this.GetAcoustics(ActiveFittingSessionId);
                // Example: left has smart speaker level X, the left fitting-level option no longer
                // lists X, and left is OpenedInOnlinePiloting, so a disconnect is required. If
                // left were only OpenedWithFit, it would not be.
                disconnectRequired = GetSidesWhereReceiverIsDifferentThanSmartSpeakerReceiver(currentAcoustics).Any(side => connectInfo.Value(side)?.ConnectionStatus == InstrumentConnectionStatus.OpenedInOnlinePiloting);

                if (disconnectRequired)
                {
                    // Ok invalidates the mismatching smart speaker data, disconnects the real
                    // session and logs every side that was in online piloting.
                    Action okAction = () =>
                        {
                            InvalidateSmartSpeakerDataIfNeeded(currentAcoustics);
                            connectManager.Value.Disconnect(RealSessionId, false);
                            usageLoggingCommon.Value.LogHiDisconnect(connectInfo.SidesWhere(x => x != null && x.ConnectionStatus == InstrumentConnectionStatus.OpenedInOnlinePiloting).ToArray(), DisconnectionReason.FittingLevelChanged);
                        };

                    // Cancel only flips the captured result; the closure writes the local variable
                    // that is returned below.
                    Action cancelAction = () =>
                        {
                            result = false;
                        };

                    var actions = new Dictionary<string, Action>
                                        {
                                            { "Ok", () => { okAction(); } },
                                            { "Cancel", () => { cancelAction(); } }
                                        };

                    // The flag is cleared right after RequestConfirmation returns, and result is
                    // read after that, so it reflects whichever action ran.
                    isShowingDisconnectDialog = true;
                    confirmationService.Value.RequestConfirmation(actions, "String.Acoustics.DisconnectOnReceiverChange.Title", "String.Acoustics.DisconnectOnReceiverChange.Content");
                    isShowingDisconnectDialog = false;
                }
            }

            // Any open dialog for the real session is closed whether Ok or Cancel was chosen. Only
            // on Ok does it wait for the disconnect to drain from the real session's queues.
            if (disconnectRequired)
            {
                PublishEvent(new CloseDialogEvent
                {
                    FittingSessionId = RealSessionId
                });

                if (result)
                {
                    TryExecuteCommand("WaitForPendingActionsInActionQueue", RealSessionId);
                    TryExecuteCommand("WaitForPendingEventsInActionQueue", RealSessionId);
                }
            }

            return result;
        }

        /// <summary>
        /// Invalidates smart speaker data on each side whose fitting level no longer matches the
        /// acoustics. Sides whose state is NotInUse are left alone.
        /// </summary>
        private void InvalidateSmartSpeakerDataIfNeeded(Sideable<AcousticOption[]> currentAcoustics)
        {
            foreach (var side in GetSidesWhereReceiverIsDifferentThanSmartSpeakerReceiver(currentAcoustics))
            {
                var instrument = selectionSupport.Value.Instruments[side];

                if (instrument?.SmartSpeakerModuleData?.State != SmartSpeakerState.NotInUse)
                {
                    selectionSupport.Value.InvalidateSmartSpeakerModuleData(RealSessionId, side);
                }
            }
        }

        /// <summary>
        /// A side is included only when its instrument has a smart speaker fitting level and the
        /// side's FittingLevel option exists but does not contain it. Example: level X against
        /// option values {Y, Z} gives the side. A missing option makes the comparison null rather
        /// than false, so that side is left out.
        /// </summary>
        private IEnumerable<StrictSide> GetSidesWhereReceiverIsDifferentThanSmartSpeakerReceiver(Sideable<AcousticOption[]> currentAcoustics)
        {
            var result = new List<StrictSide>();

            foreach (var side in selectionSupport.Value.Instruments?.Sides)
            {
                var acousticOption = currentAcoustics?.Value(side)?.FirstOrDefault(x => x.AcousticType == AcousticType.FittingLevel);

                if (selectionSupport.Value.Instruments[side]?.SmartSpeakerModuleData?.FittingLevel != null && acousticOption?.Value.Contains(selectionSupport.Value.Instruments[side].SmartSpeakerModuleData.FittingLevel) == false)
                {
                    result.Add(side);
                }
            }

            return result;
        }

        /// <summary>
        /// Takes a new snapshot when the real session's settings change, unless the tool is
        /// closing.
        /// </summary>
        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);

            if (eventData == null)
            {
                throw new ArgumentNullException(nameof(eventData), $"{nameof(eventData)} cannot be null.");
            }

            if (eventData.FittingSessionId == RealSessionId && !this.closingTool)
            {
                this.Reinitialize();
            }
        }

        /// <summary>
        /// Logs only the sides whose flag is true, tagged with the "Acoustics" area.
        /// </summary>
        private void OnMeasuredLimitRemovedEvent(MeasuredFeedbackLimitRemovedEvent measuredLimitRemovedEvent)
        {
            var measuredSides = measuredLimitRemovedEvent.Sides.SidesWhere(s => s).ToArray();
            usageLoggingCommon.Value.FeedbackMeasurementCleared(measuredSides, "Acoustics");
        }
        
        public override string HelpId => "Help.23_Acoustics";

        #endregion

        #region Event Handlers

        /// <summary>
        /// The selection is refreshed before the snapshot, so instrument presence matches the
        /// reloaded data.
        /// </summary>
        private void OnSessionDataLoaded(SessionDataLoadedEvent e)
        {
            if (e.FittingSessionId != RealSessionId)
            {
                return;
            }

            this.selectionSupport.Value.Refresh();
            this.Reinitialize();
        }

        /// <summary>
        /// The snapshot is retaken on every selection change in the real session. The
        /// represcription subscription is renewed only when the panel is open on its default view
        /// (no active sub-view), so the fine-tuning cause choice is recomputed.
        /// </summary>
        private void OnSelectionChanged(SelectionChangedEvent e)
        {
            if (e.FittingSessionId != RealSessionId)
            {
                return;
            }

            Reinitialize();

            if (dropDownPanelViewController.Value.IsDropDownPanelExpanded && dropDownPanelViewController.Value.ActiveViewName == null)
            {
                UnsubscribeFromReprescriptionModule();
                SubscribeToReprescriptionModule();
            }
        }

        /// <summary>
        /// Always returns true. It ignores suggestions for sessions other than the active temporary
        /// one. For each side in both snapshots, a side back at its initial values cancels its part
        /// of the request; any other change type, including None, adds the side. The merged request
        /// is then stored, and the user is asked at once if the panel is closing or closed and no
        /// disconnect dialog is up.
        /// </summary>
        private bool OnReprescriptionSuggested(ReprescriptionSuggestedEvent e)
        {
            this.Log().Debug($"{nameof(OnReprescriptionSuggested)}: {e.FittingSessionId}. RealSession: {this.RealSessionId}");

            if (e.FittingSessionId != this.ActiveFittingSessionId)
            {
                return true;
            }

            var currentAcoustics = this.GetAcoustics(this.ActiveFittingSessionId);
            var changeTypes = this.DetermineChangeType(currentAcoustics);
            var sidesToReprescribe = new List<StrictSide>();

            // Only sides present in both the current and the initial acoustics are considered.
            foreach (var side in currentAcoustics.StrictSides().Intersect(this.initialAcoustics.StrictSides()))
            {
                var changeType = changeTypes.Value(side);

                if (changeType.HasFlag(AcousticChangeTypes.ReturnedToInitialValues))
                {
                    this.CancelReprescriptionRequest(side);
                    continue;
                }

                this.Log().Debug($"Added side to represcribe: {side}. AcousticChangeType: {changeType}");
                sidesToReprescribe.Add(side);
            }

            this.SetReprescriptionRequest(e.ReprescriptionCases, sidesToReprescribe);

            if (this.IsDropDownClosingOrClosed && this.requestedReprescription != null && !this.isShowingDisconnectDialog)
            {
                this.Log().Debug("DropDown is closed/closing but there is pending represcription.");
                this.AskUserToReprescribeSettings();
            }

            return true;
        }

        /// <summary>
        /// Also true while a collapse is still in progress, via isDropDownClosing.
        /// </summary>
        private bool IsDropDownClosingOrClosed => isDropDownClosing || !dropDownPanelViewController.Value.IsDropDownPanelExpanded;

        /// <summary>
        /// A side missing from either snapshot gets None without calling the change support.
        /// </summary>
        private Sideable<AcousticChangeTypes> DetermineChangeType(Sideable<AcousticOption[]> currentAcoustics)
        {
            return new Sideable<AcousticChangeTypes>
                   {
                       Left = (currentAcoustics.Left != null && this.initialAcoustics.Left != null) ? this.acousticsChangeSupport.Value.DetermineChangeType(currentAcoustics.Left, this.initialAcoustics.Left) : AcousticChangeTypes.None,
                       Right = (currentAcoustics.Right != null && this.initialAcoustics.Right != null) ? this.acousticsChangeSupport.Value.DetermineChangeType(currentAcoustics.Right, this.initialAcoustics.Right) : AcousticChangeTypes.None,
                   };
        }

        /// <summary>
        /// Reacts only when the event lists "AcousticsView"; other elements do not touch IsEnabled.
        /// </summary>
        private void OnNavigationManagerStateChanged(NavigationManagerStateChangedEvent e)
        {
            if (e.ElementNames.Contains("AcousticsView"))
            {
                this.IsEnabled = !e.IsBlocked;
            }
        }

        /// <summary>
        /// Has no session filter, so the end of any temporary session clears the pending request
        /// and retakes the snapshot.
        /// </summary>
        private void OnTemporarySessionEnded(TemporarySessionEndedEvent e)
        {
            this.Log().Debug("OnTemporarySessionEnded");
            this.Reinitialize();
        }

        /// <summary>
        /// Two independent parts. For the active session, the in-situ warning is closed and then
        /// reshown only if some side really changed. For the real session, hazard warnings are
        /// checked and closing the temporary session is suggested.
        /// </summary>
        private void OnAcousticsChanged(AcousticsChangedEvent e)
        {
            this.Log().Debug("OnAcousticsChanged");

            if (e.FittingSessionId == this.ActiveFittingSessionId)
            {
                this.CloseInSituAudiometryDataNotification();

                var currentAcoustics = this.GetAcoustics(this.ActiveFittingSessionId);
                var changeType = this.DetermineChangeType(currentAcoustics);

                // Example: left ReturnedToInitialValues and right None shows no warning; a right
                // side with any other flag set shows it.
                if (changeType.SidesWhere(side => !side.HasFlag(AcousticChangeTypes.ReturnedToInitialValues) && side != AcousticChangeTypes.None).Any())
                {
                    this.ShowInsituAudiometryDataNotification();
                }
            }

            if (e.FittingSessionId != this.RealSessionId)
            {
                return;
            }

            // Hazard warnings are not raised while the navigation task is "InstrumentSelection".
            if (this.navigationControl.Value.Task != "InstrumentSelection")
            {
                this.instrumentHazardsWarningProcessor.Value.ShowInstrumentHazardsWarningsIfNeeded();
            }

            this.SuggestToCloseTemporarySession();
        }

        /// <summary>
        /// Subscribes only while expanded. The snapshot is retaken either way, which also drops any
        /// pending request.
        /// </summary>
        private void OnDropDownPanelDefaultViewDisplayed(DropDownPanelDefaultViewDisplayedEvent e)
        {
            if (this.dropDownPanelViewController.Value.IsDropDownPanelExpanded)
            {
                this.SubscribeToReprescriptionModule();
            }

            Reinitialize();
        }

        /// <summary>
        /// On collapse the apply runs before the panel reports collapsed. Observers are locked
        /// before ApplyAndPropagateChanges and unlocked after it returns normally.
        /// </summary>
        private void OnDropDownPanelStateChanging(DropDownPanelStateChangingEvent e)
        {
            isDropDownClosing = !e.NewExpandedState;

            if (e.NewExpandedState == false)
            {
                this.PublishEvent(new NoahOfficeLockableEvent
                {
                    NoahEventAction = NoahEventAction.LockObservers,
                });

                this.ApplyAndPropagateChanges();

                this.PublishEvent(new NoahOfficeLockableEvent
                {
                    NoahEventAction = NoahEventAction.UnlockObservers
                });
            }
        }

        /// <summary>
        /// Clearing the closing flag here ends the window opened by the state-changing event.
        /// Collapsing drops the subscription, so no suggestions are collected while the panel is
        /// closed.
        /// </summary>
        private void OnDropDownPanelStateChanged(DropDownPanelStateChangedEvent e)
        {
            this.isDropDownClosing = false;

            if (e.IsDropDownPanelExpanded)
            {
                if (dropDownPanelViewController.Value.ActiveViewName == null)
                {
                    SubscribeToReprescriptionModule();
                }
            }
            else
            {
                UnsubscribeFromReprescriptionModule();
            }
        }

        /// <summary>
        /// Shared by the apply command and by collapse. The in-situ warning is closed before
        /// applying, and hazard warnings are checked afterwards outside instrument selection.
        /// </summary>
        private void ApplyAndPropagateChanges()
        {
            this.Log().Debug("Apply and propagate acoustics changes.");

            this.CloseInSituAudiometryDataNotification();
            this.ApplyChangesAndReprescribe();

            if (this.navigationControl.Value.Task != "InstrumentSelection")
            {
                this.instrumentHazardsWarningProcessor.Value.ShowInstrumentHazardsWarningsIfNeeded();
            }
        }

        private void CloseInSituAudiometryDataNotification()
        {
            this.insituWarningManager.Value.CloseWarning();
        }

        private void ShowInsituAudiometryDataNotification()
        {
            this.insituWarningManager.Value.ShowWarningIfNecessary();
        }

        #endregion

        /// <summary>
        /// Drops the whole pending request and takes a new baseline from the active session, timed
        /// by a performance sensor that the using block disposes.
        /// </summary>
        private void Reinitialize()
        {
            using (this.Log().CreatePerformanceSensor("AcousticsViewModelReinitialization"))
            {
                this.CancelReprescriptionRequest();

                this.initialAcoustics = this.GetAcoustics(this.ActiveFittingSessionId);
            }
        }

        /// <summary>
        /// Copies the temporary session's acoustics to the real session and marks them verified.
        /// Returns false, without copying, if the represcription was canceled while the temporary
        /// session's queues drained.
        /// </summary>
        private bool ApplyAcousticsToRealSession()
        {
            var realSessionId = this.RealSessionId;
            var fittingSessionId = this.ActiveFittingSessionId;

            // Cleared before waiting, so only a cancel that arrives during the waits aborts the
            // copy.
            this.represcriptionCanceled = false;

            this.TryExecuteCommand("WaitForPendingActionsInActionQueue", fittingSessionId);
            this.TryExecuteCommand("WaitForPendingEventsInActionQueue", fittingSessionId);

            if (this.represcriptionCanceled)
            {
                this.represcriptionCanceled = false;
                return false;
            }

            var acoustics = this.GetAcoustics(fittingSessionId);
            InvalidateSmartSpeakerDataIfNeeded(acoustics);
            // A side without an instrument stays unassigned, so only selected sides are written.
            var acousticsConfigurations = new Sideable<AcousticsConfiguration>();

            if (this.selectionSupport.Value.HasLeftInstrument)
            {
                acousticsConfigurations.Left = new AcousticsConfiguration
                {
                    Acoustics = acoustics.Left
                };
            }

            if (this.selectionSupport.Value.HasRightInstrument)
            {
                acousticsConfigurations.Right = new AcousticsConfiguration
                {
                    Acoustics = acoustics.Right
                };
            }

            this.acousticsManager.Value.SetAcousticOptions(realSessionId, acousticsConfigurations);
            this.acousticsManager.Value.SetAcousticsVerified(realSessionId, true);

            if (this.Log().IsDebugEnabled)
            {
                this.Log().Debug("Applying acoustics changes to real session.");
            }

            // Waits for the real session to process the new acoustics before the caller continues.
            this.TryExecuteCommand("WaitForPendingActionsInActionQueue", realSessionId);
            this.TryExecuteCommand("WaitForPendingEventsInActionQueue", realSessionId);
            return true;
        }

        /// <summary>
        /// A side is null when there is no setup or no entry for that side.
        /// </summary>
        private Sideable<AcousticOption[]> GetAcoustics(string sessionId)
        {
            var acousticsSetup = this.acousticsManager.Value.GetAcousticsSetup(sessionId);

            var result = new Sideable<AcousticOption[]>();

            result.Left = acousticsSetup?.Left?.Acoustics.Acoustics;
            result.Right = acousticsSetup?.Right?.Acoustics.Acoustics;
            return result;
        }

        /// <summary>
        /// Skips the apply when any instrument is OpenedWithFit. The disconnect check is then not
        /// run because of short-circuit evaluation. It also skips when the user cancels the
        /// disconnect; in both cases it only suggests closing a temporary session. Otherwise,
        /// without a pending request it copies the acoustics and suggests closing; with one it asks
        /// the user to represcribe.
        /// </summary>
        private void ApplyChangesAndReprescribe()
        {
            lock (this.lockObject)
            {
                this.Log().Debug("ApplyChangesAndReprescribe");

                var connectInfo = this.connectManager.Value.GetConnectInfo(this.RealSessionId);

                if (connectInfo.Any(x => x.ConnectionStatus == InstrumentConnectionStatus.OpenedWithFit) || !this.DisconnectInstrumentsIfNeeded(connectInfo))
                {
                    if (this.ActiveFittingSessionId != this.RealSessionId)
                    {
                        SuggestToCloseTemporarySession();
                    }

                    return;
                }

                if (this.requestedReprescription == null)
                {
                    if (this.ActiveFittingSessionId != this.RealSessionId)
                    {
                        // A false result means a represcription was canceled during the waits; the
                        // method returns without suggesting closure.
                        if (!this.ApplyAcousticsToRealSession())
                        {
                            return;
                        }
                    }

                    if (ActiveFittingSessionId != RealSessionId)
                    {
                        SuggestToCloseTemporarySession();
                    }
                }
                else
                {
                    this.AskUserToReprescribeSettings();
                }
            }
        }

        /// <summary>
        /// Subscribes to completion first, so SuggestToCloseTemporarySession runs once
        /// represcription finishes and also removes that subscription. Both callbacks copy the
        /// acoustics to the real session before represcribing or keeping the settings. Afterwards
        /// the pending request is cleared, the guard is reset and any open dialog for the real
        /// session is closed.
        /// </summary>
        private void AskUserToReprescribeSettings()
        {
            if (this.askingUserToReprescribe)
            {
                this.Log().Debug("Acoustics was changed after represcription dialog pop up");
                return;
            }

            this.askingUserToReprescribe = true;

            SubscribeToEvent<ReprescriptionCompletedEvent>(OnReprescriptionCompleted, EventThread.MainThread);

            this.Log().Debug($"Asking user to represcribe. DropDown-IsOpen = {!IsDropDownClosingOrClosed}");

            // The case factory prefers the latest requestedReprescription, which suggestions may
            // extend while the dialog is open, and falls back to this copy if it has become null.
            var cachedRequestedReprescription = this.requestedReprescription;
            represcriptionCanceled = false;
            var represcribeSettingsConfirmationResult = Represcribe(
                            () => new ReprescriptionCases
                                  {
                                      Represcriptions =
                                      [
                                          this.requestedReprescription ?? cachedRequestedReprescription
                                      ],
                                  },
                            () =>
                                {
                                    ApplyAcousticsToRealSession();
                                    return true;
                                },
                            () =>
                                {
                                    ApplyAcousticsToRealSession();
                                }
                        );

            // On Cancel the flag tells a running ApplyAcousticsToRealSession to abort, and closing
            // the temporary session is suggested.
            if (represcribeSettingsConfirmationResult == ReprescribeSettingsConfirmationResult.Cancel)
            {
                this.represcriptionCanceled = true;
                SuggestToCloseTemporarySession();
            }
          
            this.requestedReprescription = null;
            
            askingUserToReprescribe = false;
            
            PublishEvent(new CloseDialogEvent
            {
                FittingSessionId = RealSessionId
            });
        }

        /// <summary>
        /// This implementation calls none of the callbacks and returns Cancel, so
        /// AskUserToReprescribeSettings takes its cancel branch unless an override returns
        /// something else.
        /// </summary>
        protected virtual ReprescribeSettingsConfirmationResult Represcribe(Func<ReprescriptionCases> getCurrentCases, Func<bool> beforeReprescribe, Action beforeKeepSettings)
        {
            return ReprescribeSettingsConfirmationResult.Cancel;
        }


        /// <summary>
        /// Only completion for the real session triggers the close suggestion.
        /// </summary>
        private void OnReprescriptionCompleted(ReprescriptionCompletedEvent e)
        {
            if (e.FittingSessionId == RealSessionId)
            {
                SuggestToCloseTemporarySession();
            }
        }

        /// <summary>
        /// Publishes the close suggestion for the Acoustics owner, then removes the completion
        /// handler that AskUserToReprescribeSettings added.
        /// </summary>
        private void SuggestToCloseTemporarySession()
        {
            this.Log().Debug("SuggestToCloseTemporarySession");

            PublishEvent(new AcousticsTemporarySessionCloseSuggestedEvent
            {
                SessionOwner = TemporarySessionOwner.CommonOwners.Acoustics
            });

            UnsubscribeFromEvent<ReprescriptionCompletedEvent>(OnReprescriptionCompleted);
        }

        /// <summary>
        /// Keeps only ProcedureImitation cases, adds any pending request, and folds them pairwise,
        /// merging programs for the listed sides only. Example: pending left {P1}, new case left
        /// {P2}, right {P3}, sides [Left] gives left {P2, P1} and right null, since unlisted sides
        /// keep the pending request's programs. With a single case, Aggregate returns it unmerged.
        /// </summary>
        private void SetReprescriptionRequest(ReprescriptionCases represcriptionCases, IList<StrictSide> sides)
        {
            if (sides == null || !sides.Any())
            {
                return;
            }

            var cases = represcriptionCases?.Represcriptions?.Where(r => r.Cause == ReprescriptionCause.ProcedureImitation).ToArray();

            if (cases == null || !cases.Any())
            {
                return;
            }

            if (requestedReprescription != null)
            {
                cases = cases.Concat([requestedReprescription]).ToArray();
            }

            this.requestedReprescription = cases.Aggregate(
                (r1, r2) =>
                    {
                        var programs = new Sideable<ProgramSlot[]>
                                       {
                                           Left = this.requestedReprescription?.Programs?.Left,
                                           Right = this.requestedReprescription?.Programs?.Right,
                                       };

                        foreach (var side in sides)
                        {
                            programs.Assign(side, MergePrograms(r1.Programs.Value(side), r2.Programs.Value(side)));
                        }

                        return new ReprescriptionCase(ReprescriptionCause.ProcedureImitation, programs);
                    });
        }

        /// <summary>
        /// Clears the request for both sides at once; used when the snapshot is retaken.
        /// </summary>
        private void CancelReprescriptionRequest()
        {
            requestedReprescription = null;
        }

        /// <summary>
        /// Clears one side. Once neither side has programs, the request is dropped, so callers can
        /// test it for null alone.
        /// </summary>
        [SuppressMessage("ReSharper", "ConditionIsAlwaysTrueOrFalseAccordingToNullableAPIContract", Justification = "The programs can be null and the represcription become empty.")]
        private void CancelReprescriptionRequest(StrictSide side)
        {
            this.requestedReprescription?.Programs.Assign(side, null);

            if (this.requestedReprescription != null && this.requestedReprescription.Programs.Left == null && this.requestedReprescription.Programs.Right == null)
            {
                this.requestedReprescription = null;
            }
        }

        /// <summary>
        /// A null list yields the other list unchanged. Otherwise Union removes duplicates under
        /// the slots' equality and keeps the first list's order, followed by new slots from the
        /// second.
        /// </summary>
        private static ProgramSlot[] MergePrograms(ProgramSlot[] programs1, ProgramSlot[] programs2)
        {
            if (programs1 == null && programs2 == null)
            {
                return null;
            }
            
            if (programs1 == null)
            {
                return programs2;
            }

            if (programs2 == null)
            {
                return programs1;
            }

            return programs1.Union(programs2).ToArray();
        }
        
        /// <summary>
        /// The single owner used to look up this view model's temporary session.
        /// </summary>
        private static IEnumerable<TemporarySessionOwner> SessionOwners { get; } =
        [
            TemporarySessionOwner.CommonOwners.Acoustics,
        ];
    }
}
