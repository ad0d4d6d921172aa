/*
 * Modal indicator view model shown while a remote assistance session is being finalized.
 * Initialize blocks the connect button and disconnects the medium of the current fitting session.
 * When a MediumDisconnectedEvent for that session arrives, the handler turns the state controller
 * off. If the toggle is already Off, the dialog closes at once. Otherwise the dialog waits for an
 * OffState change, with a 45 second countdown as a fallback. Both paths end in
 * CloseDialogAndPublishFinishedEvent, which takes a lock and checks DialogResult so that a later
 * caller returns without publishing again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.States;
using Galmeria.Phoenix.Application.RemoteAssistance.Toggle;
using Prism.Events;

namespace Galmeria.Phoenix.Application.RemoteAssistance.SessionFinalization
{
    using ToggleState = Galmeria.Phoenix.Application.RemoteAssistance.Toggle.RemoteAssistanceToggleState;
	[Export(typeof(RemoteAssistanceSessionFinalizationIndicatorViewModel), IsSingleton = false)]
	public class RemoteAssistanceSessionFinalizationIndicatorViewModel : ConfirmationDialogViewModelBase, ILoggable
	{
        /// <summary>
        /// Passed with the element list to both BlockElements and ReleaseElements, so the release
        /// matches the block made in Initialize.
        /// </summary>
        private const string NavigationManagerContext = nameof(RemoteAssistanceSessionFinalizationIndicatorViewModel);
        /// <summary>
        /// Time allowed after the medium disconnects for the state controller to report OffState
        /// before the dialog is closed anyway.
        /// </summary>
        private static readonly TimeSpan FinalizationTimeout = new TimeSpan(hours: 0, minutes: 0, seconds: 45);
        private readonly Lazy<IRemoteAssistanceStateController> remoteAssistanceStateController;
        private readonly Lazy<ICountdownTimer> countDownTimer;
        private readonly Lazy<IConnectManager> connectManager;
        private readonly Lazy<INavigationManager> navigationManager;
        private readonly Lazy<IRemoteAssistanceToggle> toggle;
        private readonly IViewModelSupport viewModelSupport;
        /// <summary>
        /// Optional import, so it may be null; Logging then returns null.
        /// </summary>
        private readonly Lazy<ILogging<RemoteAssistanceSessionFinalizationIndicatorViewModel>>? logging;

        public ILogging? Logging => logging?.Value;

        /// <summary>
        /// Blocked in Initialize and released in CleanupAfterClosing for as long as the dialog is
        /// open.
        /// </summary>
        private readonly string[] blockedElements =
        {
            "DetectConnectButton"
        };
        /// <summary>
        /// Makes the check-close-publish sequence atomic, since both the countdown callback and the
        /// state-change handler can call it.
        /// </summary>
        private readonly object closingLock = new();

        [ImportingConstructor]
        public RemoteAssistanceSessionFinalizationIndicatorViewModel(
            Lazy<IRemoteAssistanceStateController> remoteAssistanceStateController, 
            Lazy<ICountdownTimer> countDownTimer,
            Lazy<IConnectManager> connectManager,
            Lazy<INavigationManager> navigationManager,
            Lazy<IRemoteAssistanceToggle> toggle,
            IViewModelSupport viewModelSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<RemoteAssistanceSessionFinalizationIndicatorViewModel>>? logging = null)
            : base(viewModelSupport)
        {
            this.logging = logging;

            this.remoteAssistanceStateController = remoteAssistanceStateController;
            this.countDownTimer = countDownTimer;
            this.connectManager = connectManager;
            this.navigationManager = navigationManager;
            this.toggle = toggle;
            this.viewModelSupport = viewModelSupport;
        }

        public override void Initialize()
        {
            base.Initialize();

            navigationManager.Value.BlockElements(blockedElements, NavigationManagerContext);

            var sessionId = viewModelSupport.ProvideFittingSession.Value.SessionId;

            // The rest of the flow is driven by the MediumDisconnectedEvent that carries this same
            // session id.
            connectManager.Value.DisconnectMedium(sessionId);
        }

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();

            navigationManager.Value.ReleaseElements(blockedElements, NavigationManagerContext);
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            SubscribeToEvent<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChanged);
            SubscribeToEvent<MediumDisconnectedEvent>(OnMediumDisconnectedEvent);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChanged);
        }

        private void OnMediumDisconnectedEvent(MediumDisconnectedEvent e)
        {
            // Disconnect events for other fitting sessions are ignored.
            if (e.FittingSessionId != viewModelSupport.ProvideFittingSession.Value.SessionId)
            {
                return;
            }

            remoteAssistanceStateController.Value.TurnOff();

            // With the toggle already Off there is no state change to wait for, so the dialog
            // closes without starting the countdown.
            if (toggle.Value.State == ToggleState.Off)
            {
                CloseDialogAndPublishFinishedEvent();
                return;
            }

            // Fallback: if OnRemoteAssistanceStateChanged has not cleared the timer within 45
            // seconds, the dialog closes and the finished event is still published, so the flow
            // does not stall.
            countDownTimer.Value.StartCountdown(FinalizationTimeout, () =>
            {
                this.Log().Warn("Finalization of RemoteAssistance session timed out, state machine flow will be continued (RemoteAssistance session may not be closed correctly)");

                CloseDialogAndPublishFinishedEvent();
            });
        }

        private void CloseDialogAndPublishFinishedEvent()
        {
            lock(closingLock)
            {
                // A non-null DialogResult marks the dialog as already handled, for example when
                // the timeout and the OffState change both arrive; the second caller returns here.
                if(DialogResult != null)
                {
                    this.Log().Debug("Dialog was already closed and RemoteAssistanceSessionFinalizationFinishedEvent was published.");
                    return;
                }

                // The dialog closes before the event is published, so subscribers react after the
                // dialog is closed.
                Close();

                PublishEvent(new RemoteAssistanceSessionFinalizationFinishedEvent());
            }
        }

        private void OnRemoteAssistanceStateChanged(RemoteAssistanceStateChangedEvent e)
        {
            // Only a change into OffState ends finalization; every other state change is ignored.
            if (e.NewState is OffState)
            {
                this.Log().Debug("Finalization of RemoteAssistance session finished successfully");

                // Stops the pending timeout so that its callback does not run after a successful
                // finish.
                countDownTimer.Value.Clear();
                CloseDialogAndPublishFinishedEvent();
            }
        }
    }
}
