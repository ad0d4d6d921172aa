/*
 * Keeps the main shell's window title, window icon, instrument-status visibility and modal state
 * in step with application events. Initialize applies the current style and reads the quick-tools
 * condition; SubscribeToEvents and UnsubscribeFromEvents attach and detach the same handlers in
 * pairs. The selected client id is shared state: user-flow readiness and client-selection changes
 * set it, and SetupTitle turns it into the title text. Thread-modal enter and leave notifications
 * toggle IsModalDialogOpened, which blocks closing the application and disables the window-state
 * commands.
 */
namespace Galmeria.Phoenix.GenieViews.Shell
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Input;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic.Office;
    // using Galmeria.Phoenix.BusinessLogic.ProgramLogic;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Core;
    using Galmeria.Phoenix.CommonUI.Shell;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(ShellViewModel), IsSingleton = false)]
    public class ShellViewModel : PhoenixShellViewModel, ILoggable
    {
        /// <summary>
        /// Each dependency is wrapped in Lazy and is only resolved when a handler or title build
        /// reads its Value.
        /// </summary>
        private readonly Lazy<INavigationControl> navigationControl;
        private readonly Lazy<IOfficeClientManager> officeClientManager;
        private readonly Lazy<IPhoenixVersion> phoenixVersion;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IThreadModalAware> threadModalAware;
        private readonly Lazy<IActiveViewProvider> activeViewProvider;

        /// <summary>
        /// The client whose name appears in the title. Null leaves the client part empty.
        /// OnOfficeClientChanged compares incoming ids against it.
        /// </summary>
        private OfficeClientId selectedClientId;

        [ImportingConstructor]
        public ShellViewModel(
            Lazy<INavigationControl> navigationControl,
            Lazy<IOfficeClientManager> officeClientManager,
            Lazy<IPhoenixVersion> phoenixVersion,
            Lazy<IUiResourceManager> uiResourceManager,
            Lazy<IWaitIndicator> waitIndicator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IThreadModalAware> threadModalAware,
            Lazy<IDropDownPanelViewController> dropDownPanelViewController,
            Lazy<IActiveViewProvider> activeViewProvider,
            Lazy<IUsageLoggingCommon> usageLoggingCommon,
            Lazy<IScreenResolutionProvider> screenResolutionProvider,
            Lazy<IMainWindowProvider> mainWindowProvider,
            IViewModelSupport viewModelSupport,
            ILoggingConfigurationSupport loggingConfigurationSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<ShellViewModel>>? logging = null)
            : base(
                uiResourceManager,
                waitIndicator,
                dropDownPanelViewController,
                activeViewProvider,
                usageLoggingCommon,
                screenResolutionProvider,
                mainWindowProvider,
                viewModelSupport,
                loggingConfigurationSupport)
        {
            // May be null because the logging import is optional; Logging then returns null.
            this.logging = logging;
            this.navigationControl = navigationControl;
            this.officeClientManager = officeClientManager;
            this.phoenixVersion = phoenixVersion;
            this.fittingSupport = fittingSupport;
            this.threadModalAware = threadModalAware;
            this.activeViewProvider = activeViewProvider;
        }

        [ImportingFactory]
        public delegate ShellViewModel Factory();

        /// <summary>
        /// Always the inverse of IsInQuickTools; Initialize and OnIsInQuickToolsChanged set both
        /// together.
        /// </summary>
        public bool ShowWindowIcon
        {
            get => this.GetBackingValue<bool>();
            private set => this.SetBackingValue(value);
        }

        /// <summary>
        /// Recomputed by DetermineIfInstrumentStatusShouldBeShown on start-up and on every
        /// navigation change.
        /// </summary>
        public bool ShowInstrumentStatus
        {
            get => this.GetBackingValue<bool>();
            set => this.SetBackingValue(value);
        }

        public bool IsInQuickTools
        {
            get => this.GetBackingValue<bool>();
            private set => this.SetBackingValue(value);
        }

        /// <summary>
        /// The lambda reads IsModalDialogOpened each time it is called, so it reflects the current
        /// modal state rather than a snapshot. It returns false while a thread-modal dialog is
        /// open.
        /// </summary>
        public Func<bool> WindowStateChangeCommandsCanExecute => () => !this.IsModalDialogOpened;

        private readonly Lazy<ILogging<ShellViewModel>>? logging;
        public ILogging? Logging => this.logging?.Value;

        public override void Initialize()
        {
            base.Initialize();
            (this.GetCommand("UiSetStyle") as ICommand)?.Execute(this.UiResourceManager.CurrentStyle);

            // Read once here. Later switches arrive through IsInQuickToolsChangedEvent.
            this.IsInQuickTools = this.EvaluateCondition("IsInQuickTools");
            this.ShowWindowIcon = !this.IsInQuickTools;
            // Computed now so the flag is correct before the first navigation event arrives.
            this.DetermineIfInstrumentStatusShouldBeShown();
        }

        public void ViewActivated()
        {
            this.PublishEvent(new ShellActivationEvent() { FittingSessionId = this.ActiveFittingSessionId, ActivationState = ActivationState.Activated });
        }

        public void ViewDeactivated()
        {
            this.PublishEvent(new ShellActivationEvent() { FittingSessionId = this.ActiveFittingSessionId, ActivationState = ActivationState.Deactivated });
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            this.SubscribeToEvent<NavigationChangedEvent>(this.OnNavigationChanged);
            this.SubscribeToEvent<ClientsSelectionChangedEvent>(this.OnSelectedClientsChanged);
            this.SubscribeToEvent<OfficeClientChangedEvent>(this.OnOfficeClientChanged);
            this.SubscribeToEvent<IsInQuickToolsChangedEvent>(this.OnIsInQuickToolsChanged);
            this.SubscribeToEvent<RemoteAssistanceOnOffChangedEvent>(this.OnRemoteAssistanceOnOffChanged);

            // Each handler is removed again in UnsubscribeFromEvents using the same method group,
            // which keeps the attach and detach calls paired.
            this.threadModalAware.Value.SubscribeToEnterThreadModal(this.OnEnterThreadModal);
            this.threadModalAware.Value.SubscribeToLeaveThreadModal(this.OnLeaveThreadModal);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            this.UnsubscribeFromEvent<NavigationChangedEvent>(this.OnNavigationChanged);
            this.UnsubscribeFromEvent<ClientsSelectionChangedEvent>(this.OnSelectedClientsChanged);
            this.UnsubscribeFromEvent<OfficeClientChangedEvent>(this.OnOfficeClientChanged);
            this.UnsubscribeFromEvent<IsInQuickToolsChangedEvent>(this.OnIsInQuickToolsChanged);
            this.UnsubscribeFromEvent<RemoteAssistanceOnOffChangedEvent>(this.OnRemoteAssistanceOnOffChanged);

            this.threadModalAware.Value.UnsubscribeFromEnterThreadModal(this.OnEnterThreadModal);
            this.threadModalAware.Value.UnsubscribeFromLeaveThreadModal(this.OnLeaveThreadModal);
        }

        protected override void OnUserFlowReady(UserFlowReadyEvent eventArgs)
        {
            // The using declaration disposes the sensor when the method returns, so the
            // measurement covers the base handler as well.
            using var sensor = this.Log().CreatePerformanceSensor(PerformanceAction.EventHandler, "UserFlowReadyEvent" + "+ShellViewModel");
            base.OnUserFlowReady(eventArgs);

            // A not-ready event leaves the client id and the previous title untouched.
            if (eventArgs.IsReady)
            {
                this.selectedClientId = this.fittingSupport.Value.ClientId;
                this.SetupTitle();
            }
        }

        protected override bool CanCloseApplication(object payload)
        {
            // Closing is allowed only when both the big-modal and overlay-modal regions have no
            // active views and no thread-modal dialog is open; any one of these blocks it.
            return !this.activeViewProvider.Value.GetActiveViewsByRegion(CommonRegions.BigModalWindowRegion).Any()
                   && !this.activeViewProvider.Value.GetActiveViewsByRegion(CommonRegions.OverlayModalDialogRegion).Any()
                   && !this.IsModalDialogOpened;
        }

        protected override void RegisterConditions()
        {
            base.RegisterConditions();
            // This shell always allows acoustics verification during navigation.
            this.RegisterCondition(ShellConditions.CanVerifyAcousticsDuringNavigation, _ => true);
        }

        private void OnNavigationChanged(NavigationChangedEvent obj)
        {
            this.DetermineIfInstrumentStatusShouldBeShown();
        }

        private void DetermineIfInstrumentStatusShouldBeShown()
        {
            // Example: a null step or ClientStep gives false, so does FamilyStep, and any other
            // step gives true.
            this.ShowInstrumentStatus =
                this.navigationControl.Value.OrganizerStep is not null
                && this.navigationControl.Value.OrganizerStep != NavigationStepNames.ClientStep
                && this.navigationControl.Value.OrganizerStep != NavigationStepNames.FamilyStep;
        }

        private void OnSelectedClientsChanged(ClientsSelectionChangedEvent obj)
        {
            this.selectedClientId = this.fittingSupport.Value.ClientId;
            this.SetupTitle();
        }

        private void OnIsInQuickToolsChanged(IsInQuickToolsChangedEvent e)
        {
            this.IsInQuickTools = e.IsInQuickTools;
            this.ShowWindowIcon = !this.IsInQuickTools;
            this.SetupTitle();
        }

        [LanguageChangeAware]
        private void SetupTitle()
        {
            // The quick-tools title replaces the version and client text entirely, so the method
            // returns early.
            if (this.IsInQuickTools)
            {
                this.Title = this.GetLocalizedString("String.QuickTools.ConfirmationDialog.Title");
                return;
            }

            // Stays empty when no client is selected, so the title format receives an empty client
            // part.
            var selectedClientName = string.Empty;

            if (this.selectedClientId != null)
            {
                // The summary is loaded again on every title build, so a renamed client shows up
                // after the next rebuild.
                var clientSummary = this.officeClientManager.Value.LoadClientSummary(this.selectedClientId);
                var localizedSelectedClientFormat = this.GetLocalizedString("String.Shell.Title.SelectedClient.Format(FirstName.LastName)");
                selectedClientName = string.Format(
                    CultureInfo.CurrentUICulture,
                    localizedSelectedClientFormat,
                    clientSummary.FirstName,
                    clientSummary.LastName);
            }

            var localizedTitle = this.GetLocalizedString("String.Shell.Title.Format(MarketVersion.ClientName)");
            var version = this.phoenixVersion.Value.TitleMarketVersion;
            // A null or empty market version falls back to the literal "20XX.X" placeholder, so
            // the format never receives a missing value.
            if (string.IsNullOrEmpty(version))
            {
                version = "20XX.X";
            }

            // The version and client name are passed as the first and second format arguments. The
            // localized format string decides where they appear.
            this.Title = string.Format(CultureInfo.CurrentUICulture, localizedTitle, version, selectedClientName);
        }

        private void OnOfficeClientChanged(OfficeClientChangedEvent e)
        {
            // Only changes to the client currently shown in the title trigger a rebuild. Changes
            // to other clients are ignored.
            if (e.ClientId == this.selectedClientId)
            {
                this.SetupTitle();
            }
        }

        private void OnEnterThreadModal(object sender, EventArgs e)
        {
            // Setting this blocks CanCloseApplication and makes
            // WindowStateChangeCommandsCanExecute return false until the leave notification clears
            // it.
            this.IsModalDialogOpened = true;
        }

        private void OnLeaveThreadModal(object sender, EventArgs e)
        {
            this.IsModalDialogOpened = false;
        }

        private void OnRemoteAssistanceOnOffChanged(RemoteAssistanceOnOffChangedEvent e)
        {
            // Only the switch-off triggers a refresh. Turning remote assistance on changes nothing
            // here.
            if (e.IsRemoteAssistanceOff)
            {
                this.RefreshWindowStateChangeCommands();
            }
        }

        private void RefreshWindowStateChangeCommands()
        {
            // Refreshes the close command and publishes the requery event so that the window-state
            // commands evaluate their can-execute state again.
            this.CloseCommand.Refresh();
            this.PublishEvent(new WindowStateChangeCommandsRequerySuggestedEvent());
        }
    }
}
