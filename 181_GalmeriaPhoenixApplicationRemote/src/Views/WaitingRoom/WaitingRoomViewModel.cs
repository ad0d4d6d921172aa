/*
 * Drives the waiting-room screen shown before a remote assistance visit starts. A state object
 * from the remote assistance state controller arrives through Initialize or SetState, and its
 * flags are copied into private fields. Those fields then rebuild the patient status text, the
 * detection-result hint and whether the two commands can run. Starting a visit unmutes camera and
 * microphone before asking the controller to start, and going back asks the controller to
 * disconnect. SetState calls Refresh on StartAVisitCommand, so AddCommands must have run before
 * any state is applied.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.Views.WaitingRoom
{
    using System;
    using System.Globalization;
    using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
    using Galmeria.Phoenix.Application.RemoteAssistance.StateController.States;
    using Galmeria.Phoenix.Application.RemoteAssistance.Video;
    using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(WaitingRoomViewModel), IsSingleton = false)]
    public class WaitingRoomViewModel : NewUiThreadViewModelBase, IRemoteAssistanceStateBasedViewModel
    {
        private readonly IPerformanceEventLogging performanceEventLogging;
        /// <summary>
        /// Both controller and media selection are resolved only when StartAVisit or GoBack first
        /// reads Value.
        /// </summary>
        private readonly Lazy<IRemoteAssistanceStateController> remoteAssistanceStateController;
        private readonly Lazy<IAvMediaSelection> avMediaSelection;
        private bool canStartVisit;
        private bool canGoBack;
        /// <summary>
        /// False only after a NotMatchingEndUserRegionState. It picks the region text over the
        /// online/offline text and is read lazily by the start command's third delegate.
        /// </summary>
        private bool regionMatch;
        /// <summary>
        /// Written only by the region-mismatch state and read only while regionMatch is false, so a
        /// stale value from an earlier state is never shown.
        /// </summary>
        private bool regionMissing;
        /// <summary>
        /// Set only by BeforeVisitState, so other states keep the previous result and email.
        /// </summary>
        private DetectionResult detectionResult;
        private string email;

        public UIDataItem PatientOnlineOfflineStateText { get; } = new UIDataItem();

        public UIDataItem PatientSideDetectionResultText { get; } = new UIDataItem();

        [ImportingConstructor]
        public WaitingRoomViewModel(
            IViewModelSupport viewModelSupport,
            IPerformanceEventLogging performanceEventLogging,
            Lazy<IRemoteAssistanceStateController> remoteAssistanceStateController,
            Lazy<IAvMediaSelection> avMediaSelection)
            : base(viewModelSupport)
        {
            this.performanceEventLogging = performanceEventLogging;
            this.remoteAssistanceStateController = remoteAssistanceStateController;
            this.avMediaSelection = avMediaSelection;
        }

        public bool StartAVisitConnecting
        {
            get { return this.GetBackingValue<bool>(); }

            set { this.SetBackingValue(value); }
        }

        public EndUserVisibleStatus PatientConnectionStatus
        {
            get { return this.GetBackingValue<EndUserVisibleStatus>(); }

            set { this.SetBackingValue(value); }
        }

        public bool IsPatientSideDetectionResultVisible
        {
            get { return this.GetBackingValue<bool>(); }

            set { this.SetBackingValue(value); }
        }

        public IUICommand StartAVisitCommand { get; private set; }

        public IUICommand GoBackCommand { get; private set; }

        public override void Initialize(object state)
        {
            base.Initialize(state);
            this.SetState((RemoteAssistanceStateBase)state);
        }

        public void SetState(RemoteAssistanceStateBase state)
        {
            // Null matches none of the type patterns and lands in default, so it throws like any
            // unknown state.
            switch (state)
            {
                case BeforeVisitState stateBeforeVisit:
                    this.regionMatch = true;
                    this.PatientConnectionStatus =
                        stateBeforeVisit.PartnerStatus == ConnectionStatus.Online
                            ? EndUserVisibleStatus.Online
                            : EndUserVisibleStatus.Offline;
                    this.canStartVisit = stateBeforeVisit.CanStartVisit;
                    this.detectionResult = stateBeforeVisit.DetectionResult;
                    this.email = stateBeforeVisit.SessionContext.RemoteAssistanceId;
                    this.canGoBack = true;
                    break;
                case NotMatchingEndUserRegionState stateRegion:
                    this.PatientConnectionStatus = EndUserVisibleStatus.RegionMismatch;
                    this.regionMissing = stateRegion.MissingRegion;
                    this.canStartVisit = false;
                    this.canGoBack = true;
                    this.regionMatch = false;
                    break;
                // Leaves PatientConnectionStatus, detectionResult and email unchanged and only
                // disables both commands.
                case BeforeVisitDisconnectingState _:
                    this.canStartVisit = false;
                    this.canGoBack = false;
                    this.regionMatch = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(state));
            }

            // Labels must be rebuilt after the fields change, because the hint visibility depends
            // on canStartVisit.
            this.SetLabels();
            this.StartAVisitCommand.Refresh();
        }

        protected override void AddCommands()
        {
            base.AddCommands();
            // The lambda reads regionMatch each time it is evaluated rather than capturing its
            // value now.
            this.StartAVisitCommand = new UICommand(this.StartAVisit, this.CanStartAVisit, () => this.regionMatch)
            {
                Id = "RemoteAssistanceCommunicator.StartAVisit",
                LabelKey = "String.Ra.Communicator.WaitingRoomView.StartAVisitButtonText"
            };

            this.GoBackCommand = new UICommand(this.GoBack, this.CanGoBack)
            {
                Id = "RemoteAssistanceCommunicator.GoBackToLogToCloudBeforeVisitStarted",
                LabelKey = "String.Ra.Communicator.WaitingRoomView.BackButtonText"
            };
        }

        private void SetLabels()
        {
            // Passes the method rather than a string, so the text is recomputed from the current
            // fields. It is re-registered on every state change.
            this.PatientOnlineOfflineStateText.SetResourceLabelDelegate(this.GetPatientOnlineOfflineStateText);
            this.SetPatientSideDetectionResult(this.detectionResult);
        }

        private void SetPatientSideDetectionResult(DetectionResult detectionResult)
        {
            // Example: DetectionFailed with canStartVisit true shows the hint. The same result
            // with canStartVisit false, or Completed in any case, hides it and leaves the previous
            // LabelKey untouched.
            this.IsPatientSideDetectionResultVisible = (detectionResult == DetectionResult.IncompleteInstruments || detectionResult == DetectionResult.DetectionFailed) && this.canStartVisit;

            if (this.IsPatientSideDetectionResultVisible)
            {
                this.SetPatientSideDetectionResultText(detectionResult);
            }
        }

        private void SetPatientSideDetectionResultText(DetectionResult patientSideDetectionResult)
        {
            switch (patientSideDetectionResult)
            {
                case DetectionResult.IncompleteInstruments:
                    this.PatientSideDetectionResultText.LabelKey = "String.Ra.Communicator.WaitingRoomView.PatientSideDetectionResult.IncompleteInstruments";
                    break;
                case DetectionResult.DetectionFailed:
                    this.PatientSideDetectionResultText.LabelKey = "String.Ra.Communicator.WaitingRoomView.PatientSideDetectionResult.DetectionFailed";
                    break;
                case DetectionResult.Completed:
                    this.PatientSideDetectionResultText.LabelKey = null;
                    break;
            }
        }

        private string GetPatientOnlineOfflineStateText()
        {
            // In a region mismatch the email is not shown at all.
            if (!this.regionMatch)
            {
                return this.GetLocalizedString(this.regionMissing ? "String.Ra.Communicator.WaitingRoomView.PatientRegionMissing" : "String.Ra.Communicator.WaitingRoomView.PatientRegionMismatch");
            }

            // Only Online selects the online key; Offline and any other status use the offline
            // key.
            string key = this.PatientConnectionStatus == EndUserVisibleStatus.Online
                ? "String.Ra.Communicator.WaitingRoomView.PatientOnlineText.Format(Email)"
                : "String.Ra.Communicator.WaitingRoomView.PatientOfflineText.Format(Email)";

            string s = this.GetLocalizedString(key);
            // The email is the only format argument, and invariant culture keeps formatting
            // independent of the UI locale.
            return string.Format(CultureInfo.InvariantCulture, s, this.email);
        }

        private void StartAVisit()
        {
            // Order: log the event, enable camera and microphone, flag the view as connecting,
            // then hand control to the state controller.
            this.performanceEventLogging.LogEvent("WaitingRoomToStartSessionStart");
            this.avMediaSelection.Value.IsCameraDisabled = false;
            this.avMediaSelection.Value.IsMicrophoneMuted = false;
            this.StartAVisitConnecting = true;
            this.remoteAssistanceStateController.Value.StartVisit();
        }

        /// <summary>
        /// Both predicates only read fields that SetState assigns, so they reflect the last applied
        /// state.
        /// </summary>
        private bool CanStartAVisit() => this.canStartVisit;

        private bool CanGoBack() => this.canGoBack;

        private void GoBack()
        {
            this.remoteAssistanceStateController.Value.Disconnect();
        }
    }
}
