/*
 * Drives the price point changer screen. It builds one PricePointItem per price point that the
 * demo flex service offers for the active fitting session, tracks whether each one can be applied,
 * and opens the demo flex wizard for the chosen one. Initialize builds the items and, when every
 * selected side is connected, asks the demo flex service to check which packages are available.
 * The answer arrives through PricePointAvailabilityChanged, which marks items Available or
 * Unavailable. Connection, selection, remote assistance and preference events rebuild the items,
 * re-check packages or re-evaluate the apply commands. Item statuses are written under a shared
 * lock, because a delayed continuation also writes them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
// using CoreContracts;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.BusinessLogic;
// using Galmeria.Phoenix.BusinessLogic.Configuration;
using Galmeria.Phoenix.BusinessLogic.DemoFlex;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI.MVVM;
using Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade;
using Galmeria.Phoenix.CommonUI.Support.TransferSettings;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.NotificationCenter;
using Galmeria.Phoenix.CommonUI.Preferences;

namespace Galmeria.Phoenix.CommonUI.Support.DemoManager
{
    /// <summary>
    /// View Model for the Price Point Changer
    /// </summary>
    [Export(typeof(PricePointChangerViewModel), IsSingleton = false)]
    public class PricePointChangerViewModel : PhoenixViewModelBase, IDisposable
    {
        /// <summary>
        /// Services are held as Lazy wrappers, so each is resolved only when its Value is first
        /// read, not when the view model is composed.
        /// </summary>
        private readonly Lazy<IDemoFlexSupport> demoFlexSupport;
        private readonly Lazy<IViewController> viewController;
        private readonly Lazy<IKnowConnectedSides> knowConnectedSides;
        private readonly Lazy<IInstrumentSelectionManager> instrumentSelectionManager;
        private readonly Lazy<IUsageLoggingCommon> usageLogging;
        private readonly Lazy<IPerformanceEventLogging> performanceLogging;
        private readonly Lazy<INotificationService> notificationService;
        /// <summary>
        /// Creates a new PricePointItem for a PricePointDetails; InitializePricePointsItems calls
        /// it once per available price point.
        /// </summary>
        private readonly PricePointItem.Factory pricePointItemFactory;
        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IConnectManager> connectManager;
        private readonly Lazy<INotificationTokensProvider> notificationTokensProvider;
        private readonly Lazy<IPreferenceManager> preferenceManager;

        /// <summary>
        /// Collection of corresponding price points
        /// </summary>
        public ICollection<PricePointItem> PricePointItems { get; } = new ObservableCollection<PricePointItem>();

        /// <summary>
        /// Gets the transfer keys
        /// </summary>
        public DemoManagerTransferKeys TransferKeys { get; } = new DemoManagerTransferKeys();

        /// <summary>
        /// Gets or sets the feature labels
        /// </summary>
        public UIDataItem[] FeatureLabels
        {
            get { return GetBackingValue<UIDataItem[]>(); }
            set { SetBackingValue(value); }
        }

        /// <summary>
        /// Snapshot of which sides have a selected instrument, refreshed by InitializeSelectedSides
        /// and compared against the live connection state in AreAllSelectedConnected.
        /// </summary>
        private readonly Sideable<bool> instrumentSelected = new();             
        /// <summary>
        /// Guards item status writes shared by the availability handler, the retry path and the
        /// delayed continuation started in CheckAvailablePricePointPackages.
        /// </summary>
        private readonly object syncObj = new();
        /// <summary>
        /// A single source created with the instance; its token is shared by every delayed status
        /// change, and OnPackagesAvailabilityChanged cancels it.
        /// </summary>
        private readonly CancellationTokenSource changePricePointsStatusCancellationTokenSource = new();
        /// <summary>
        /// Evaluated once in Initialize and not re-read on remote assistance events, yet it feeds
        /// IsRemoteFittingEnabled for the lifetime of the instance.
        /// </summary>
        private bool isTelririaProgrammerInRemote;

        /// <summary>
        ///     Gets the currently selected price point item
        /// </summary>
        public PricePointItem SelectedPricePointItem
        {
            get => GetBackingValue<PricePointItem>();
            set => SetBackingValue(value);
        }

        /// <summary> Holder for IsApplyingTrialPeriod state and animation.  </summary>
        public AnimatedPropertyStateHolder<bool> IsApplyingTrialPeriodHolder
        {
            get { return GetBackingValue<AnimatedPropertyStateHolder<bool>>(); }
            set { SetBackingValue(value); }
        }

        private readonly Lazy<ITransferSettingsSourceSessionManager> transferSettingsSourceSession;

        /// <summary>
        /// Initializes a new instance of the <see cref="PricePointChangerViewModel"/> class.
        /// </summary>
        [Composition.ImportingConstructor]
        public PricePointChangerViewModel(IViewModelSupport viewModelSupport,
            Lazy<IViewController> viewController,
            Lazy<IDemoFlexSupport> demoFlexSupport,
            Lazy<IKnowConnectedSides> knowConnectedSides,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<IUsageLoggingCommon> usageLogging,
            Lazy<IPerformanceEventLogging> performanceLogging,
            Lazy<INotificationService> notificationService,
            PricePointItem.Factory pricePointItemFactory,
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            Lazy<IConnectManager> connectManager,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<INotificationTokensProvider> notificationTokensProvider,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<ITransferSettingsSourceSessionManager> transferSettingsSourceSession)
            : base(viewModelSupport)
        {
            this.demoFlexSupport = demoFlexSupport;
            this.viewController = viewController;
            this.knowConnectedSides = knowConnectedSides;
            this.instrumentSelectionManager = instrumentSelectionManager;
            this.usageLogging = usageLogging;
            this.pricePointItemFactory = pricePointItemFactory;
            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.connectManager = connectManager;
            this.performanceLogging = performanceLogging;
            this.notificationService = notificationService;
            this.selectionSupport = selectionSupport;
            this.notificationTokensProvider = notificationTokensProvider;
            this.preferenceManager = preferenceManager;
            this.transferSettingsSourceSession = transferSettingsSourceSession;
            // Created here so Initialize and the trial period handlers can set its value without
            // null checks.
            IsApplyingTrialPeriodHolder = new AnimatedPropertyStateHolder<bool>();
        }

        /// <summary>
        /// Used both to open the wizard and to check whether the wizard is already among the active
        /// views.
        /// </summary>
        private const string DemoFlexWizardViewName = "DemoFlexWizardView";

        /// <inheritdoc />
        public override void Initialize()
        {
            base.Initialize();
            // Selected sides must be known before AreAllSelectedConnected runs below; otherwise
            // the comparison uses default values.
            InitializeSelectedSides();

            IsApplyingTrialPeriodHolder.CurrentValue = false;
            isTelririaProgrammerInRemote = EvaluateCondition("IsTelririaProgrammerInOffsiteSession");
            // The notification tokens are read before any notification can be requested, including
            // by HandleConnectionNotifications at the end of this method.
            noConnectionToken = notificationTokensProvider.Value.PricePointChangeNoConnectionToken;
            missingInstrumentToken = notificationTokensProvider.Value.PricePointChangeMissingInstrumentToken;
            serverErrorToken = notificationTokensProvider.Value.PricePointChangeServerErrorToken;
            noInternetToken = notificationTokensProvider.Value.PricePointChangeNoInternetToken;

            InitializePricePointsItems();
            if (AreAllSelectedConnected()) // e.g. in case if FWU is ongoing
            {
                CheckAvailablePricePointPackages();
            }
            else
            {
                // Without a full connection no check is started, so every item is marked
                // Unavailable, which also keeps its apply command disabled.
                DisablePricePoints();
            }

            HandleConnectionNotifications();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Disposing the source also releases the token used by any pending delay in
            // CheckAvailablePricePointPackages.
            changePricePointsStatusCancellationTokenSource.Dispose();
        }

        /// <inheritdoc/>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            this.SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChangedEvent);
            this.SubscribeToEvent<SelectionChangedEvent>(OnSelectionChangedEvent);
            this.SubscribeToEvent<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChangedEvent);
            this.SubscribeToEvent<PreferenceChangedEvent>(OnPreferenceChanged);

            // These are plain .NET events on the demo flex service, so each handler added here
            // must be removed in UnsubscribeFromEvents to avoid keeping this instance alive.
            demoFlexSupport.Value.PricePointAvailabilityChanged += OnPackagesAvailabilityChanged;
            demoFlexSupport.Value.TrialPeriodChangeRequested += OnTrialPeriodChangeRequested;
            demoFlexSupport.Value.TrialPeriodChanged += OnTrialPeriodChanged;
        }

        /// <inheritdoc />
        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChangedEvent);
            UnsubscribeFromEvent<SelectionChangedEvent>(OnSelectionChangedEvent);
            UnsubscribeFromEvent<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChangedEvent);
            UnsubscribeFromEvent<PreferenceChangedEvent>(OnPreferenceChanged);

            demoFlexSupport.Value.PricePointAvailabilityChanged -= OnPackagesAvailabilityChanged;
            demoFlexSupport.Value.TrialPeriodChangeRequested -= OnTrialPeriodChangeRequested;
            demoFlexSupport.Value.TrialPeriodChanged -= OnTrialPeriodChanged;
        }

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();
            // Closes the connection notifications and the server communication notifications, but
            // only those still open.
            CloseAllNotifications();
        }

        private void InitializeFeatureLabels(IEnumerable<PricePointDetails> availablePricePoints)
        {
            // With no price points, FeatureLabels becomes an empty array rather than null, so
            // bindings stay valid.
            if (!availablePricePoints.Any())
            {
                FeatureLabels = Array.Empty<UIDataItem>();
            }
            else
            {
                // Column labels come only from the first price point's tech level names. For
                // example, three tech levels give three feature labels, matched by position with
                // each item's three Labels built from descriptions.
                FeatureLabels = availablePricePoints.First()
                    .TechLevelDetails
                    .Select(details =>
                        new UIDataItem
                        {
                            LabelKey = details.Name
                        })
                    .ToArray();
            }
        }       
        
        private void InitializePricePointsItems()
        {
            // Items are rebuilt from scratch on every call, so any earlier status and IsSelected
            // flags are discarded.
            PricePointItems.Clear();

            var availablePricePoints = demoFlexSupport.Value.GetAvailablePricePoints(ActiveFittingSessionId);
            InitializeFeatureLabels(availablePricePoints);
            
            foreach (PricePointDetails pricePoint in availablePricePoints)
            {
                PricePointItem pricePointItem = pricePointItemFactory(pricePoint);

                // The command can run only when the item's Status is Available and
                // CanExecuteOpenPricePointChangerWizard returns true, because PricePointItem
                // combines both checks.
                pricePointItem.InitializeApplyCommand(
                    () => OpenPricePointChangerWizard(pricePoint), 
                    CanExecuteOpenPricePointChangerWizard,
                    "String.DemoManager.PricePointChanger.Apply".GetStringResolver(), // 172 holds it as the string extension
                    GetDemoFlexUpdateCommandDescription
                    );

                
                pricePointItem.Labels = pricePoint.TechLevelDetails.Select(d => new UIDataItem { LabelKey = d.Description }).ToArray();
                PricePointItems.Add(pricePointItem);
            }
            
            // Runs after the collection is rebuilt, so the selection mark lands on the new item
            // objects.
            RefreshSelectedPricePoint();
        }

        private bool CanExecuteOpenPricePointChangerWizard()
        {
            // All three conditions must hold: every selected side connected, no remote fitting,
            // and the preferred update mode not set to offline preferred.
            return AreAllSelectedConnected() 
                   && !IsRemoteFittingEnabled() 
                   && !IsOfflinePreferredUpdateModeSelected();
        }

        private void OnConnectedSidesChangedEvent(ConnectedSidesChangedEvent e)
        {
            if (e.FittingSessionId != ActiveFittingSessionId)
            {
                return;
            }

            // A re-check runs only when a side has just connected and at least one item is not yet
            // Available; if every item is Available, the check is skipped.
            if (e.NewlyConnectedSides().Any())
            {
                if (PricePointItems.Any(p => p.Status != PricePointStatus.Available))
                {
                    ResetPricePointsStatus();
                    CheckAvailablePricePointPackages();
                }
            }
            HandleConnectionNotifications();

            // Connection state feeds CanExecute, so every apply command is re-evaluated; the trial
            // period indicator is also cleared.
            PricePointItems.ForEach(ppi => ppi.ApplyCommand?.Refresh());
            IsApplyingTrialPeriodHolder.CurrentValue = false;
        }

        private void OnSelectionChangedEvent(SelectionChangedEvent e)
        {
            if (e.FittingSessionId != ActiveFittingSessionId)
            {
                return;
            }

            // Selected sides must be refreshed before the items are rebuilt, because
            // RefreshSelectedPricePoint and later connection checks read them.
            InitializeSelectedSides();

            InitializePricePointsItems();
            // While a connect is in progress no check is started here; the later connected-sides
            // event can start it once the side has connected.
            if (!IsAnyConnecting())
            {
                CheckAvailablePricePointPackages();
            }
        }

        private void OnRemoteAssistanceStateChangedEvent(RemoteAssistanceStateChangedEvent e)
        {
            // Remote assistance state feeds IsRemoteFittingEnabled and therefore CanExecute, so
            // only a command refresh is needed.
            PricePointItems?.ForEach(x => x.ApplyCommand?.Refresh());
        }

        private void OnPreferenceChanged(PreferenceChangedEvent e)
        {
            // Only the preferred update mode matters here, because it decides
            // IsOfflinePreferredUpdateModeSelected inside CanExecute.
            if (!e.Path.Equals(HiFirmwareUpgradePreferencePaths.PreferredUpdateMode))
            {
                return;
            }

            PricePointItems.ForEach(ppi => ppi.ApplyCommand.Refresh());
        }

        private void OnPackagesAvailabilityChanged(object sender, PricePointAvailabilityChangedEvent e)
        {
            // Cancelling stops any pending delayed change to CheckInProgress, so a result that has
            // already arrived is not overwritten by that delayed change.
            changePricePointsStatusCancellationTokenSource.Cancel();
            var possibleModelResults = e.PossibleInternalInstrumentsModels;
            if (e.FittingSessionId != ActiveFittingSessionId)
            {
                return;
            }

            if (IsAnyConnecting())
            {
                return;
            }

            // A null model list means no package information came back: every item becomes
            // Unavailable, and the request result selects which notification, if any, is shown.
            if (possibleModelResults is null)
            {
                lock (syncObj)
                {
                    DisablePricePoints();
                }
                NotifyNoPricePointsAvailable(e.Result);
            }
            else
            {
                lock (syncObj)
                {
                    foreach (PricePointItem pricePointItem in PricePointItems)
                    {
                        // Matching uses the full Details.InternalInstrumentModel, not the item's
                        // shortened InternalInstrumentModel. For example, details "A.B.C" match
                        // only "A.B.C", even though the item shows "C".
                        if (possibleModelResults.Any(x => x == pricePointItem.Details.InternalInstrumentModel))
                        {
                            pricePointItem.Status = PricePointStatus.Available;
                            // Only newly Available items get a command refresh, since their
                            // CanExecute result can now change from false to true.
                            pricePointItem.ApplyCommand.Refresh();
                        }
                        else
                        {
                            pricePointItem.Status = PricePointStatus.Unavailable;
                        }
                    }
                }
            }
        }

        private void OnTrialPeriodChangeRequested(object sender, TrialPeriodChangeRequestedEvent e)
        {
            // Starts the applying indicator as soon as a change is requested.
            IsApplyingTrialPeriodHolder.CurrentValue = true;
        }

        private void OnTrialPeriodChanged(object sender, TrialPeriodChangedEvent e)
        {
            // Clears the indicator through StoreNextValue rather than by writing CurrentValue
            // directly.
            IsApplyingTrialPeriodHolder.StoreNextValue(false);
        }

        private void OpenPricePointChangerWizard(PricePointDetails pricePoint)
        {
            // Logging and updating the temporary transfer sessions come before activating the
            // view, and the chosen price point is passed to the wizard as its state.
            performanceLogging.Value.LogEvent("DemoFlexWizardRequested");
            usageLogging.Value.LogDemoFlexWizardOpened();
            transferSettingsSourceSession.Value.UpdateTemporarySessionsStoringPreviousSelectionForDemoFlex();
            viewController.Value.ActivateView(DemoFlexWizardViewName, applicationState: null, state: pricePoint);
        }
        
        private void RefreshSelectedPricePoint()
        {
            var selectedInstruments = instrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(ActiveFittingSessionId);
            // If no side is selected, the model stays empty, and SelectedPricePointItem becomes
            // null unless an item's model is also empty.
            string internalInstrumentModelOfSelectedInstrument = string.Empty;

            // When both sides are selected, the left instrument decides. For example, with left
            // and right selected, the left InstrumentId gives the model, and the right is read
            // only if it is the sole selection.
            if (selectedInstruments.HasBoth() || selectedInstruments.HasSide(StrictSide.Left))
            {
                internalInstrumentModelOfSelectedInstrument = Galmeria.Phoenix.BusinessLogic.HipcConfigurationExtensions.ProductModel(selectedInstruments.Left.InstrumentId); // 202 and 171 both hold ProductModel (the call names 202s, as InstrumentHelpers does)
            }
            else if (selectedInstruments.HasSide(StrictSide.Right))
            {
                internalInstrumentModelOfSelectedInstrument = Galmeria.Phoenix.BusinessLogic.HipcConfigurationExtensions.ProductModel(selectedInstruments.Right.InstrumentId);
            }

            // Matches by exact string equality against the full model in Details; the first match
            // is taken.
            SelectedPricePointItem = PricePointItems.FirstOrDefault(p => p.Details.InternalInstrumentModel.Equals(internalInstrumentModelOfSelectedInstrument));

            if (SelectedPricePointItem != null)
            {
                SelectedPricePointItem.IsSelected = true;
            }
        }
        
        private void CheckAvailablePricePointPackages()
        {
            // The check result arrives later through PricePointAvailabilityChanged; the one-second
            // delay only changes the visible status if that result has not arrived by then.
            demoFlexSupport.Value.CheckAvailablePricePointsPackages(ActiveFittingSessionId);
            // To better visualize for the user that the app is doing something (only happen when firstly plugged in instruments)  
            var unused = Task.Delay(1000, changePricePointsStatusCancellationTokenSource.Token).ContinueWith(t =>
            {
                // A cancelled delay means a result already arrived, or the instance was disposed,
                // so the status must not be changed.
                if (t.IsCanceled)
                {
                    return;
                }
                // The continuation may run on a thread-pool thread, so it takes the same lock that
                // the availability handler uses.
                lock (syncObj)
                {
                    ChangePricePointsStatusToCheckInProgress();
                }
            });
        }

        private void ChangePricePointsStatusToCheckInProgress()
        {
            foreach (PricePointItem pricePointItem in PricePointItems)
            {
                // Only Unknown items change, so items already marked Available or Unavailable by a
                // result keep their status.
                if (pricePointItem.Status == PricePointStatus.Unknown)
                {
                    pricePointItem.Status = PricePointStatus.CheckInProgress;
                }
            }
        }

        private void DisablePricePoints()
        {
            foreach (PricePointItem pricePointItem in PricePointItems)
            {
                pricePointItem.Status = PricePointStatus.Unavailable;
            }
        }

        /// <summary>
        /// Unknown is the only status that ChangePricePointsStatusToCheckInProgress moves forward,
        /// so a reset makes every item eligible for the progress display again.
        /// </summary>
        private void ResetPricePointsStatus()
        {
            foreach (PricePointItem pricePointItem in PricePointItems)
            {
                pricePointItem.Status = PricePointStatus.Unknown;
            }
        }

        private void NotifyNoPricePointsAvailable(PackageRequestResult packageRequestResult)
        {
            // Only ServerError and NoInternet raise a notification; any other result leaves the
            // items disabled and shows nothing.
            switch (packageRequestResult)
            {
                case PackageRequestResult.ServerError:
                {
                    // In offline preferred mode a server error is shown as information without a
                    // Retry action, still under the server error token.
                    if (IsOfflinePreferredUpdateModeSelected())
                    {
                        const string offlineStringKey = "String.DemoManager.Notification.OfflineMode";
                        notificationService.Value.RequestNotification(null, offlineStringKey, Severity.Info, serverErrorToken);
                    }
                    else
                    {
                        const string stringKey = "String.DemoManager.Notification.ServerError";
                        // The Retry button runs RetryServerCommunication, which closes this
                        // notification and starts a new check.
                        var parameters = new Dictionary<string, Action> { { "Retry", RetryServerCommunication } };
                        notificationService.Value.RequestNotification(parameters, stringKey, Severity.Error, serverErrorToken);
                    }
                }
                    break;
                case PackageRequestResult.NoInternet:
                {
                    const string stringKey = "String.DemoManager.Notification.NoInternet";
                    var parameters = new Dictionary<string, Action> { { "Retry", RetryServerCommunication } };
                    notificationService.Value.RequestNotification(parameters, stringKey, Severity.Error, noInternetToken);
                }
                    break;
            }
        }

        private void RetryServerCommunication()
        {
            // Both server-related notifications are closed before retrying, so a new failure can
            // show a fresh one.
            notificationService.Value.CloseNotifications(serverErrorToken, noInternetToken);
            ResetPricePointsStatus();
            lock (syncObj)
            {
                // Items move to CheckInProgress at once instead of waiting for the delay; the
                // delayed continuation then finds no Unknown items left.
                ChangePricePointsStatusToCheckInProgress();
            }
            CheckAvailablePricePointPackages();
        }

        private void InitializeSelectedSides()
        {
            instrumentSelected.Left = selectionSupport.Value.HasLeftInstrument;
            instrumentSelected.Right = selectionSupport.Value.HasRightInstrument;
        }

        /// <summary>
        /// A side that is neither selected nor connected still counts as matching. For example,
        /// left selected and connected, with right neither selected nor connected, gives true;
        /// right connected but not selected gives false.
        /// </summary>
        private bool AreAllSelectedConnected() =>
            instrumentSelected.Left == knowConnectedSides.IsConnected(StrictSide.Left) &&
            instrumentSelected.Right == knowConnectedSides.IsConnected(StrictSide.Right);

        private bool IsAnyConnecting() => connectManager.Value.GetConnectInfo(ActiveFittingSessionId).Any(x => x.ConnectionStatus == InstrumentConnectionStatus.Connecting); // a connect going on (ConnectInProgress -> Connecting)
        

        private void ShowNoConnectNotification()
        {
            // The Connect action runs the detect command, and the notification is tied to the
            // no-connection token so it can be closed later.
            Dictionary<string, Action> actions = new()
            {
                {
                    "Connect", () =>
                    {
                        TryExecuteCommand("MenuAndToolBar.Detect");
                    }
                }
            };

            notificationService.Value.RequestNotification(actions,
                "String.Common.Notification.ConnectInstruments.Message",
                Severity.Info,
                noConnectionToken);
        }

        private void ShowMissingInstrumentNotification()
        {
            // Shown when only some selected sides are connected; it has no action, only the
            // message.
            notificationService.Value.RequestNotification(null,
                "String.Common.Notification.MissingInstrument.Message",
                Severity.Error,
                missingInstrumentToken);
        }

        private void CloseHIConnectionNotifications()
        {
            CloseNotificationsIfOpened(noConnectionToken, missingInstrumentToken);
        }

        private void CloseServerCommunicationNotifications()
        {
            CloseNotificationsIfOpened(serverErrorToken, noInternetToken);
        }

        /// <summary>
        /// Each token is checked first, so closing never targets a notification that is not open.
        /// </summary>
        private void CloseNotificationsIfOpened(params Guid[] notificationTokens)
        {
            notificationTokens?.ForEach(
                token =>
                {
                    if (notificationService.Value.IsNotificationOpened(token))
                    {
                        notificationService.Value.CloseNotifications(token);
                    }
                });
        }

        private void CloseAllNotifications()
        {
            CloseHIConnectionNotifications();
            CloseServerCommunicationNotifications();
        }

        private void HandleConnectionNotifications()
        {
            // During remote fitting, and while the wizard is open, connection notifications are
            // left as they are, neither shown nor closed.
            if (IsRemoteFittingEnabled())
            {
                return;
            }
            
            if (viewController.Value.IsInActiveViews(DemoFlexWizardViewName))
            {
                return;
            }

            // Order matters: a full match or an ongoing connect closes the notifications, one
            // connected side reports a missing instrument, and nothing connected asks the user to
            // connect.
            if (AreAllSelectedConnected() || IsAnyConnecting())
            {
                CloseHIConnectionNotifications();
            }
            else if (knowConnectedSides.IsAnySideConnected())
            {
                ShowMissingInstrumentNotification();
            }
            else
            {
                ShowNoConnectNotification();
            }
        }
        
        /// <summary>
        /// Remote fitting counts as enabled when a visit has started, when remote assistance is not
        /// off, or when the flag captured in Initialize is set.
        /// </summary>
        private bool IsRemoteFittingEnabled() => remoteAssistanceStatus.Value.IsVisitStarted || !remoteAssistanceStatus.Value.IsOff || isTelririaProgrammerInRemote;

        /// <summary>
        /// Static, so all instances share these tokens; each Initialize overwrites them with the
        /// provider's values.
        /// </summary>
        private static Guid noInternetToken;
        private static Guid serverErrorToken;
        private static Guid noConnectionToken;
        private static Guid missingInstrumentToken;

        /// <summary>
        /// Reads the preference on every call, so a changed preference applies once the commands
        /// are refreshed.
        /// </summary>
        private bool IsOfflinePreferredUpdateModeSelected() => preferenceManager.Value.GetPreference<UpdateMode>(HiFirmwareUpgradePreferencePaths.PreferredUpdateMode) == UpdateMode.OfflinePreferred;

        private string GetDemoFlexUpdateCommandDescription()
        {
            // With no description key, the resolver returns null and the command gets no
            // description.
            return demoFlexSupport.Value.DemoFlexUpdateCommandDescriptionKey != null ? GetLocalizedString(demoFlexSupport.Value.DemoFlexUpdateCommandDescriptionKey) : null;
        }
    }
}
