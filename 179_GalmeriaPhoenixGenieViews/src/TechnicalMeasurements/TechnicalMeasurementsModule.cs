namespace Galmeria.Phoenix.GenieViews.TechnicalMeasurements
{
    using System;
    using System.Collections.Generic;
    using CommonUI;
    using CommonUI.NotificationCenter;
    using CommonUI.Support;
    using Application.ApplicationCore;
    using BusinessLogic.DetectConnectManager;
    using Application.RemoteAssistance.StateController;
    using Configuration.FeatureToggles;
    using CommonUI.Support.Tinnitus;
    using Composition;
    using ApplicationService.LoggingService;

    #region Module
    // Registered as its neighbours (MuteCommands, EndSessionCommands) are; nothing else started it (no brand subclass holds it)
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class TechnicalMeasurementsModule : MenuAndToolBarCommandModule
    {
        private readonly Lazy<IViewController> viewController;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly Lazy<IBatteryManager> batteryManager;
        private readonly Lazy<INotificationService> notificationService;
        private readonly Lazy<IKnowConnectedSides> connectedSidesInfo;
        private readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;
        private readonly Lazy<INotificationTokensProvider> notificationTokensProvider;

        private bool isMicrophoneMuted;
        private bool isBatteryCharging;
        private bool isTelririaProgrammerInRemote;
        private readonly Guid warningConfirmationToken;
        private UICommand command;
        private Side sideWithTechnicalSettings = Side.None;

        /// <summary>
        /// Subclasses override this to make the measurement view model use notification banners.
        /// </summary>
        protected virtual bool UseNotificationBanners => false;

        [ImportingConstructor]
        public TechnicalMeasurementsModule(
            Lazy<IViewController> viewController,
            Lazy<IMenuAndToolBarCommandManager> commandManager,
            Lazy<IBatteryManager> batteryManager,
            Lazy<IConfirmationService> confirmationService,
            Lazy<INotificationService> notificationService,
            Lazy<IKnowConnectedSides> connectedSidesInfo,
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            Lazy<ITinnitusSupport> tinnitusSupport,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<INotificationTokensProvider> notificationTokensProvider,
            IModuleSupport moduleSupport,
            [Instance(IsOptional = true)]Lazy<ILogging<TechnicalMeasurementsModule>> logging = null) : base(viewController, commandManager, fittingSupport, selectionSupport, moduleSupport, logging?.Value)
        {
            this.viewController = viewController;
            this.confirmationService = confirmationService;
            this.notificationService = notificationService;
            this.connectedSidesInfo = connectedSidesInfo;
            this.remoteAssistanceStatus = remoteAssistanceStatus;
            this.tinnitusSupport = tinnitusSupport;
            this.batteryManager = batteryManager;
            this.notificationTokensProvider = notificationTokensProvider;
            // A fresh token per module instance lets the charging handler close exactly the
            // warning this module opened.
            this.warningConfirmationToken = Guid.NewGuid();
        }

        public override void Initialize()
        {
            // Read once at startup; a change of remote state later is not seen by the command
            // guard.
            this.isTelririaProgrammerInRemote = EvaluateCondition("IsTelririaProgrammerInOffsiteSession");

            this.command = this.CreateCommand("MenuAndToolBar.TechnicalMeasurements", this.ExecuteTechnicalMeasurementsCommand, this.CanExecuteTechnicalMeasurementsCommand);
            this.RegisterCommand(this.command);
            this.SubscribeToEvent<MicrophoneMutedStateChangedEvent>(this.OnMicrophoneMutedStateChanged);
            this.SubscribeToEvent<TechnicalSettingsLeftInHIEvent>(this.OnTechnicalSettingsLeftInHIEvent);
            this.SubscribeToEvent<ConnectedSidesChangedEvent>(this.OnConnectedSidesChanged);
            this.SubscribeToEvent<BatteryChargingStateChangedEvent>(this.OnBatteryChargingStateChanged);

            // The state MuteMicrophoneModule publishes (its query on ProgramSlot.Current; ProgramSlot.Tinnitus -> Current)
            // The initial mute state is queried here; after that only
            // MicrophoneMutedStateChangedEvent updates it.
            this.isMicrophoneMuted = tinnitusSupport.Value.IsMicrophoneMuted(this.FittingSupport.Value.SessionId, BusinessLogic.ProgramSlot.Current);

            // Must run after the command is created, since UpdateIsBatteryCharging refreshes it.
            this.UpdateIsBatteryCharging();

#if WINDOWS // the plain build holds no WPF views: the measurement view is registered by the Windows build only
            if (IsFeatureEnabled(FeatureName.VerifitAs200SD))
            {
                this.RegisterViewFactory<TechnicalMeasurementsView, TechnicalMeasurementsViewModel>(
                    "TechnicalMeasurementsView", "BigModalWindowRegion",
                    viewModel => viewModel.UseNotificationBanners = this.UseNotificationBanners);
            }
            else
            {
                this.RegisterViewFactory<TechnicalMeasurementsOldView, TechnicalMeasurementsViewModel>(
                    "TechnicalMeasurementsView", "ModalDialogRegion",
                    viewModel => viewModel.UseNotificationBanners = this.UseNotificationBanners);
            }
#endif
        }

        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            // A new connection clears the remembered side, so the next left-settings notice starts
            // from a single side again.
            if (e.GainedConnection())
            {
                this.sideWithTechnicalSettings = Side.None;
            }

            this.UpdateIsBatteryCharging();
        }

        private void OnBatteryChargingStateChanged(BatteryChargingStateChangedEvent e)
        {
            // Charging events for other fitting sessions are ignored.
            if (e.FittingSessionId.Equals(this.FittingSupport.Value.SessionId))
            {
                this.UpdateIsBatteryCharging();
                // A warning already open must not let the user continue once charging starts.
                this.CloseWarningConfirmationIfBatteryIsCharging();
            }
        }

        private void CloseWarningConfirmationIfBatteryIsCharging()
        {
            // The token is always a fresh Guid, so the Empty check never stops the close.
            if (this.isBatteryCharging && this.warningConfirmationToken != Guid.Empty)
            {
                this.confirmationService.Value.CloseConfirmations(this.warningConfirmationToken);
            }
        }

        private void OnTechnicalSettingsLeftInHIEvent(TechnicalSettingsLeftInHIEvent e)
        {
            // Get guid for the notification token
            var guid = this.notificationTokensProvider.Value.TechnicalSettingsLeftInHIToken;
            this.notificationService.Value.CloseNotifications(guid);

            // Set SideWithTechnicalSettings
            this.sideWithTechnicalSettings = this.sideWithTechnicalSettings == Side.None ? e.Side : Side.Both;

            // The text key holds the side name, for example
            // "String.TechnicalMeasurements.PostNotification.Left.Message".
            var textKey = $"String.TechnicalMeasurements.PostNotification.{this.sideWithTechnicalSettings}.Message";
            this.notificationService.Value.RequestNotification(null, textKey, Severity.Warning, guid);
        }

        private void OnMicrophoneMutedStateChanged(MicrophoneMutedStateChangedEvent e)
        {
            this.isMicrophoneMuted = e.IsMuted;
        }

        /// <summary>
        /// Every condition must hold: not charging, not muted, active view not busy, remote
        /// assistance off, no offsite programmer session, and the feedback-manager condition true.
        /// </summary>
        private bool CanExecuteTechnicalMeasurementsCommand()
        {
            return this.CanExecute("MenuAndToolBar.TechnicalMeasurements") &&
                   !this.isBatteryCharging &&
                   !this.isMicrophoneMuted &&
                   !this.viewController.Value.IsActiveViewBusy() &&
                   this.remoteAssistanceStatus.Value.IsOff &&
                   !this.isTelririaProgrammerInRemote &&
                   this.EvaluateCondition("IsFeedbackAnalyzerMeasuring", true);
        }

        private void ExecuteTechnicalMeasurementsCommand()
        {
            // The warning is shown only with an instrument connected; otherwise the view opens
            // straight away.
            if (this.connectedSidesInfo.IsAnySideConnected())
            {
                this.confirmationService.Value.Builder()
                    .WithTitleAndContentKeys("String.Confirmation.Title.Warning", "String.TechnicalMeasurements.PreConfirmation.Message")
                    .WithCommands(new Dictionary<string, Action>
                    {
                        { "Ok", this.RunTechnicalMeasurements },
                        { "Cancel", () => { } }
                    })
                    .WithSeverity(Severity.Warning)
                    .WithToken(this.warningConfirmationToken)
                    .ShowModal();
            }
            else
            {
                this.RunTechnicalMeasurements();
            }
        }

        private void UpdateIsBatteryCharging()
        {
            // Without charger support the command is not refreshed here; it stays as it was.
            if (!this.EvaluateCondition("IsFittingInTheChargerSupported"))
            {
                this.isBatteryCharging = false;
                return;
            }

            // True when any reported side is charging; an empty result counts as not charging.
            this.isBatteryCharging = this.batteryManager.Value.IsBatteryCharging(this.FittingSupport.Value.SessionId).Any(charging => charging);

            this.command.Refresh();
        }

        private void RunTechnicalMeasurements()
        {
            this.viewController.Value.ActivateView("TechnicalMeasurementsView");
        }
    }
    #endregion
}
