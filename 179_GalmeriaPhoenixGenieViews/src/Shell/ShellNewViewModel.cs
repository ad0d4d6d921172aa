using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.CommonUI.Shell;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Onboarding;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.ToolBar;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
namespace Galmeria.Phoenix.GenieViews.Shell {
    /// <summary>
    /// This is the view model for the shell in the NEST application.
    /// When developing new shell-related features, consider whether they are only applicable to one shell. If so, deriving from the
    /// corresponding view model type could allow implementing more shell specific behavior.
    /// If established behavior should change, other implementations may be required in the other shells!
    /// </summary>
    [Export(typeof(ShellNewViewModel), IsSingleton = false)]
    public class ShellNewViewModel : PhoenixShellViewModel, ILoggable {
        protected readonly Lazy<INavigationControl> navigationControl;
        protected readonly Lazy<IOfficeClientManager> officeClientManager;
        protected readonly Lazy<IPhoenixVersion> phoenixVersion;
        readonly Lazy<IFittingSupport> fittingSupport;
        readonly Lazy<IThreadModalAware> threadModalAware;
        readonly Lazy<IActiveViewProvider> activeViewProvider;
        readonly Lazy<IUiLayoutManager> layoutManager;
        readonly PediatricFittingModeData.Factory pediatricFittingModeData;
        OfficeClientId selectedClientId;
        PediatricFittingModeData pediatricFitting;
        
        readonly Lazy<ILogging<ShellNewViewModel>> logging;
        public ILogging? Logging => logging?.Value;
        /// <summary>
        /// Initializes a new instance of the <see cref="ShellNewViewModel"/> class.
        /// </summary>
        /// <param name="navigationControl">The navigation control.</param>
        /// <param name="officeClientManager">The OfficeClient manager.</param>
        /// <param name="phoenixVersion">The version of Phoenix.</param>
        /// <param name="uiResourceManager">The UiResourceManager.</param>
        /// <param name="waitIndicator">The wait indicator.</param>
        /// <param name="dropDownPanelViewController">Controller of the dropdown panel</param>
        /// <param name="activeViewProvider">The active view provider.</param>
        /// <param name="fittingSupport">The fitting support.</param>
        /// <param name="threadModalAware">The thread modal awareness</param>
        /// <param name="layoutManager">The layout manager.</param>
        /// <param name="usageLoggingCommon">The client for logging usages</param>
        /// <param name="screenResolutionProvider">Shell dependent screen resolution</param>
        /// <param name="mainWindowProvider">Access the main window</param>
        /// <param name="viewModelSupport">The view model support.</param>
        /// <param name="loggingConfigurationSupport">The logging Configuration Support.</param>
        /// <param name="pediatricFittingModeData">The factory for the pediatric fitting mode data.</param>
        /// <param name="logging">The logger instance used by this object</param>
        [ImportingConstructor]
        [SuppressMessage("CodeQuality", "IDE0079:Remove unnecessary suppression", Justification = "False positive for CA1502 (CC>14)")]
        [SuppressMessage("Maintainability", "CA1502:Avoid excessive complexity", Justification = "Slightly too complex. But since view model factories with too many parameters are not maintainable we will refrain from adding parameters to a factory just to reduce complexity")]
        public ShellNewViewModel(Lazy<INavigationControl> navigationControl,
            Lazy<IOfficeClientManager> officeClientManager,
            Lazy<IPhoenixVersion> phoenixVersion,
            Lazy<IUiResourceManager> uiResourceManager,
            Lazy<IWaitIndicator> waitIndicator,
            Lazy<IDropDownPanelViewController> dropDownPanelViewController,
            Lazy<IActiveViewProvider> activeViewProvider,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IThreadModalAware> threadModalAware,
            Lazy<IUiLayoutManager> layoutManager,
            Lazy<IUsageLoggingCommon> usageLoggingCommon,
            Lazy<IScreenResolutionProvider> screenResolutionProvider,
            Lazy<IMainWindowProvider> mainWindowProvider,
            IViewModelSupport viewModelSupport,
            ILoggingConfigurationSupport loggingConfigurationSupport,
            PediatricFittingModeData.Factory pediatricFittingModeData,
            
            [Instance(IsOptional = true)] Lazy<ILogging<ShellNewViewModel>>? logging = null
        ) : base(uiResourceManager, waitIndicator, dropDownPanelViewController, activeViewProvider,
                usageLoggingCommon, screenResolutionProvider, mainWindowProvider,
                viewModelSupport, loggingConfigurationSupport) {
            this.logging = logging;
            this.navigationControl = navigationControl;
            this.officeClientManager = officeClientManager;
            this.phoenixVersion = phoenixVersion;
            this.fittingSupport = fittingSupport;
            this.threadModalAware = threadModalAware;
            // The acoustic panel starts hidden; Initialize recalculates it from the current
            // organizer step once the navigation control is available.
            ShowAcousticPanel = false;
            this.activeViewProvider = activeViewProvider;
            this.layoutManager = layoutManager;
            this.pediatricFittingModeData = pediatricFittingModeData;
        }
        /// <summary>
        /// Pediatric mode handlers assume OnUserFlowReady has already created pediatricFitting; an
        /// enter or leave event arriving earlier would dereference null.
        /// </summary>
        void OnPediatricFittingModeEntered(PediatricFittingModeEnterEvent obj) {
            pediatricFitting.Update();
            // The second argument names the caller that raised the change.
            RaisePropertyChanged(nameof(PediatricFittingModeIsAvailable), nameof(OnPediatricFittingModeEntered));
        }
        void OnPediatricFittingModeLeft(PediatricFittingModeLeftEvent obj) {
            pediatricFitting.Disable();
            RaisePropertyChanged(nameof(PediatricFittingModeIsAvailable), nameof(OnPediatricFittingModeLeft));
        }
        public bool ShowWindowIcon {
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }

        public bool ShowAcousticPanel {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public bool IsInQuickTools {
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }

        public bool ShowAudiogramPreview {
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }
        /// <summary>
        /// False until OnUserFlowReady has created the pediatric data, so bindings can read this
        /// safely before then.
        /// </summary>
        public bool PediatricFittingModeIsAvailable => pediatricFitting?.IsAvailable ?? false;
        public UICommand DisplaySettingsChangedCommand {
            get => GetBackingValue<UICommand>();
            private set => SetBackingValue(value);
        }
        public UICommand LoadedCommand {
            get => GetBackingValue<UICommand>();
            private set => SetBackingValue(value);
        }
        public UICommand LocationChangedCommand {
            get => GetBackingValue<UICommand>();
            private set => SetBackingValue(value);
        }
        /// <inheritdoc />
        public override void Initialize() {
            // The base initialization must run first so that commands such as UiSetStyle can be
            // looked up through GetCommand.
            base.Initialize();

            // set the style used by the application to the default style
            ((ICommand)GetCommand("UiSetStyle"))?.Execute(UiResourceManager.CurrentStyle);

            // Quick tools mode hides the window icon, so the two values are always set together
            // here and in OnIsInQuickToolsChanged.
            IsInQuickTools = EvaluateCondition(nameof(IsInQuickTools));
            ShowWindowIcon = !IsInQuickTools;

            DetermineIfInstrumentStatusShouldBeShown();

            DisplaySettingsChangedCommand = new UICommand(ExecuteDisplaySettingsChanged) {
                Id = "ShellViewModel_DisplaySettingsChanged"
            };

            LoadedCommand = new UICommand(ExecuteLoaded) {
                Id = "ShellViewModel_Loaded"
            };

            LocationChangedCommand = new UICommand(ExecuteLocationChanged) {
                Id = "ShellViewModel_LocationChanged"
            };
            // Any layout other than the default shows the audiogram preview; OnLayoutChanged
            // applies the same rule when the layout changes later.
            ShowAudiogramPreview = layoutManager.Value.CurrentLayout.Id != UiLayout.Default.ToString();
        }
        /// <inheritdoc />
        protected override void SubscribeToEvents() {
            base.SubscribeToEvents();

            //the clearing of the templates should be done in synchronous mode
            //for the view with the Navigation control to be updated properly and therefore the Thread is set to Worker
            SubscribeToEvent<NavigationChangedEvent>(OnNavigationChanged, EventThread.Worker);

            SubscribeToEvent<ClientsSelectionChangedEvent>(OnSelectedClientsChanged);

            SubscribeToEvent<OfficeClientChangedEvent>(OnOfficeClientChanged);
            
            SubscribeToEvent<IsInQuickToolsChangedEvent>(OnIsInQuickToolsChanged);

            SubscribeToEvent<UiLayoutChangedEvent>(OnLayoutChanged);

            SubscribeToEvent<PediatricFittingModeEnterEvent>(OnPediatricFittingModeEntered);
            SubscribeToEvent<PediatricFittingModeLeftEvent>(OnPediatricFittingModeLeft);

            SubscribeToEvent<RemoteAssistanceOnOffChangedEvent>(OnRemoteAssistanceOnOffChanged);

            // Modal tracking sets IsModalDialogOpened, which CanCloseApplication checks before
            // allowing exit.
            threadModalAware.Value.SubscribeToEnterThreadModal(OnEnterThreadModal);
            threadModalAware.Value.SubscribeToLeaveThreadModal(OnLeaveThreadModal);
        }

        void OnLayoutChanged(UiLayoutChangedEvent e) {
            if (e.CurrentLayout == UiLayout.Default.ToString()) {
                ShowAudiogramPreview = false;
            } else {
                ShowAudiogramPreview = true;
            }
        }
        /// <inheritdoc />
        protected override void UnsubscribeFromEvents() {
            base.UnsubscribeFromEvents();

            // Unsubscribe mirrors SubscribeToEvents one for one; a handler added there without
            // removal here keeps receiving events after teardown.
            UnsubscribeFromEvent<NavigationChangedEvent>(OnNavigationChanged);
            UnsubscribeFromEvent<ClientsSelectionChangedEvent>(OnSelectedClientsChanged);
            UnsubscribeFromEvent<OfficeClientChangedEvent>(OnOfficeClientChanged);
            UnsubscribeFromEvent<IsInQuickToolsChangedEvent>(OnIsInQuickToolsChanged);
            UnsubscribeFromEvent<UiLayoutChangedEvent>(OnLayoutChanged);
            UnsubscribeFromEvent<PediatricFittingModeEnterEvent>(OnPediatricFittingModeEntered);
            UnsubscribeFromEvent<PediatricFittingModeLeftEvent>(OnPediatricFittingModeLeft);
            UnsubscribeFromEvent<RemoteAssistanceOnOffChangedEvent>(OnRemoteAssistanceOnOffChanged);
            threadModalAware.Value.UnsubscribeFromEnterThreadModal(OnEnterThreadModal);
            threadModalAware.Value.UnsubscribeFromLeaveThreadModal(OnLeaveThreadModal);
        }
        /// <inheritdoc />
        protected override void OnUserFlowReady(UserFlowReadyEvent eventArgs) {
            using(this.Log().CreatePerformanceSensor("EventHandler", "UserFlowReadyEvent+ShellNewViewModel")) {
                //This must be first line, as the base implementation initializes the UiResourceManager
                base.OnUserFlowReady(eventArgs);
                
                // The title needs a selected client only once the user flow is ready; the
                // pediatric data is still created when it is not.
                if(eventArgs.IsReady) {
                    selectedClientId = fittingSupport.Value.ClientId;
                    SetupTitle();
                }
                // Throws InvalidOperationException through CreateCommand if the pediatric panel
                // command has not been registered yet.
                pediatricFitting = pediatricFittingModeData.Invoke(CreateCommand("MenuAndToolBar.PediatricPanel"));
                pediatricFitting.Update();
                RaisePropertyChanged(nameof(PediatricFittingModeIsAvailable), nameof(OnUserFlowReady));
            }
        }
        /// <inheritdoc/>
        protected override bool CanCloseApplication(object payload) {
            //On exit of the application, give the user a chance to prevent exit if needed

            return !activeViewProvider.Value.GetActiveViewsByRegion("BigModalWindowRegion").Any() &&
                    !activeViewProvider.Value.GetActiveViewsByRegion("OverlayModalDialogRegion").Any() &&
                    !this.IsModalDialogOpened;
        }
        /// <inheritdoc />
        public void ViewActivated() {
            PublishEvent(new ShellActivationEvent {
                FittingSessionId = this.ActiveFittingSessionId,
                ActivationState = ActivationState.Activated
            });
        }
        /// <inheritdoc />
        public void ViewDeactivated() {
            PublishEvent(new ShellActivationEvent {
                FittingSessionId = this.ActiveFittingSessionId,
                ActivationState = ActivationState.Deactivated
            });
        }
        /// <inheritdoc />
        public void ViewContentRendered() {
            ((ICommand)GetCommand("OpenOnboardingOnTrigger")).Execute(OnboardingTrigger.ShellContentRendered);
        }
        /// <inheritdoc />
        protected override void RegisterConditions() {
            base.RegisterConditions();
            // This shell always allows acoustic verification during navigation.
            RegisterCondition("CanVerifyAcousticsDuringNavigation", _ => {
                return true;
            });
        }
        void OnNavigationChanged(NavigationChangedEvent obj) {
            DetermineIfInstrumentStatusShouldBeShown();
        }
        void DetermineIfInstrumentStatusShouldBeShown() {
            // The acoustic panel is hidden when there is no organizer step and on the client and
            // family steps; every other step shows it.
            ShowAcousticPanel = !string.IsNullOrEmpty(navigationControl.Value.OrganizerStep) && 
                                navigationControl.Value.OrganizerStep != "ClientStep" && 
                                navigationControl.Value.OrganizerStep != "FamilyStep";
        }
        void OnSelectedClientsChanged(ClientsSelectionChangedEvent obj) {
            // The client id is read again from fitting support instead of from the event payload,
            // so the title follows the current fitting client.
            selectedClientId = fittingSupport.Value.ClientId;
            SetupTitle();
        }
        void OnIsInQuickToolsChanged(IsInQuickToolsChangedEvent e) {
            IsInQuickTools = e.IsInQuickTools;
            ShowWindowIcon = !IsInQuickTools;

            SetupTitle();
        }
        IUICommand CreateCommand(string commandName) {

            // Only commands that implement IUICommand are accepted; a registered command of
            // another type is reported as missing.
            if(TryGetCommand(commandName, out var command) && command is IUICommand uiCommand) {
                return uiCommand;
            }

            throw new InvalidOperationException($"Missing command {commandName}. Command should be registered before initialization of a ViewModel.");
        }
        [LanguageChangeAware]
        void SetupTitle() {
            // In quick tools mode the title is a fixed localized string and neither client nor
            // version is shown.
            if(IsInQuickTools) {
                Title = GetLocalizedString("String.QuickTools.ConfirmationDialog.Title");
                return;
            }

            var clientNameFormatted = string.Empty;
            // Without a selected client the name part stays empty, so the title shows only the
            // market version.
            if(selectedClientId != null) {
                var clientSummary = officeClientManager.Value.LoadClientSummary(selectedClientId);

                // The format receives the first name as {0} and the last name as {1}.
                var clientNameFormat = GetLocalizedString("String.Shell.Title.SelectedClient.Format(FirstName.LastName)");
                clientNameFormatted = string.Format(CultureInfo.CurrentUICulture, clientNameFormat, clientSummary.FirstName, clientSummary.LastName);
            }
            
            var titleFormat = GetLocalizedString("String.Shell.Title.Format(MarketVersion.ClientName)");
            var marketVersion = phoenixVersion.Value.TitleMarketVersion;
            // A placeholder version keeps the title well formed when no market version is
            // configured.
            if(string.IsNullOrEmpty(marketVersion)) {
                marketVersion = "20XX.X";
            }
            // The title format receives the market version as {0} and the formatted client name as
            // {1}.
            Title = string.Format(CultureInfo.CurrentUICulture, titleFormat, marketVersion, clientNameFormatted);
        }
        void OnEnterThreadModal(object sender, EventArgs e) {
            IsModalDialogOpened = true;
        }
        void OnLeaveThreadModal(object sender, EventArgs e) {
            IsModalDialogOpened = false;
        }
        void OnOfficeClientChanged(OfficeClientChangedEvent e) {
            // Only changes to the client shown in the title rebuild it, which avoids loading
            // summaries for other clients.
            if(e.ClientId == selectedClientId) {
                SetupTitle();
            }
        }
        void ExecuteDisplaySettingsChanged() {
            PublishEvent(new DisplaySettingsChangedEvent());
        }

        void ExecuteLoaded() {
            PublishEvent(new ShellLoadedEvent());
        }
        void ExecuteLocationChanged() {
            PublishEvent(new ShellLocationChangedEvent());
        }
        void OnRemoteAssistanceOnOffChanged(RemoteAssistanceOnOffChangedEvent e) {
            //Ensures an update of the shell close behavior
            //(Opening the dialog on closing if remote assistance is running).
            //An update is needed as soon as the remote assistance is turned off, so this event is used to force
            //reevaluation of the close behavior whenever it is turned off.
            //This yields not a strict update, but it follows a sensible chain of events:
            //1. RA is turned off
            //2. Ra on/off manager is informed about it (e.IsRemoteAssistanceOff)
            //3. Ra on/off manager may change the application's behavior because of it
            //4. Ra on/off manager may inform the shell about changed condition
            //5. The close behavior is updated
            if(e.IsRemoteAssistanceOff) {
                // Nothing is refreshed when remote assistance is turned on; only turning it off
                // re-evaluates whether closing is allowed.
                CloseCommand.Refresh();
            }
        }

        [ImportingFactory]
        public delegate ShellNewViewModel Factory();
    }
}
