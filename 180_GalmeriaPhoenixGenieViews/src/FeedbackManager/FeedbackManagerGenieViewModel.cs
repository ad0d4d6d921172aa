/*
 * Extends the feedback manager view model with one extra piece of state: whether the active
 * fitting session is a CROS receiver. IsCrosReceiver is read from ICROSSupport after base
 * initialization and again whenever the connected sides change. All other behaviour and
 * dependencies belong to FeedbackManagerViewModel.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager;
using Galmeria.Phoenix.BusinessLogic.FeedbackMeasurementManager;
// using Galmeria.Phoenix.Application.Localization;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.ConnectDetect;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;

namespace Galmeria.Phoenix.GenieViews.FeedbackManager
{
    [Export(new[] {typeof(FeedbackManagerGenieViewModel)}, IsSingleton = false)]
    public class FeedbackManagerGenieViewModel : FeedbackManagerViewModel
    {
        // Held only by this class and not passed to the base. It is resolved when IsCrosReceiver
        // is first computed.
        private readonly Lazy<ICROSSupport> crosSupport;

        // logging is optional and null when absent. It is passed to the base as a Lazy without
        // reading its value.
        [ImportingConstructor]
        public FeedbackManagerGenieViewModel(
            Lazy<IBatteryManager> batteryManager,
            Lazy<IFeedbackMeasurementManager> feedbackMeasurementManager,
            Lazy<IKnowConnectedSides> connectedSidesInfo,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IFeedbackLimitManager> feedbackLimitManager,
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            IViewModelSupport viewModelSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IUsageLogger> usageLogger,
            Lazy<IProgramManager> programManager,
            Lazy<ICROSSupport> crosSupport,
            Lazy<IFeedbackManagerTaskCompletionSource> taskCompletionSource,
            Lazy<ISmartSpeakerModuleEventHandler> smartSpeakerModuleEventHandler,
            Lazy<IIsFeedbackAnalyzerMeasuringCondition> isFeedbackAnalyzerMeasuringCondition,
            ITimerProvider dispatcherTimerProvider,
            [Instance(IsOptional = true)] Lazy<ILogging<FeedbackManagerViewModel>> logging = null
        )
            : base(
                batteryManager,
                feedbackMeasurementManager,
                connectedSidesInfo,
                undoRedoManager,
                feedbackLimitManager,
                remoteAssistanceStatus,
                viewModelSupport,
                selectionSupport,
                usageLogger,
                programManager,
                taskCompletionSource,
                smartSpeakerModuleEventHandler,
                isFeedbackAnalyzerMeasuringCondition,
                dispatcherTimerProvider,
                logging
            )
        {
            this.crosSupport = crosSupport;
        }

        public override void Initialize()
        {
            base.Initialize();
            // Runs after base.Initialize, so the base setup comes first. The value is then read
            // once for ActiveFittingSessionId.
            IsCrosReceiver = crosSupport.Value.GetCROSReception(ActiveFittingSessionId);
        }

        protected override void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            base.OnConnectedSidesChanged(e);

            // A change in connected sides can change CROS reception, so the flag is read again
            // after the base has handled the event.
            IsCrosReceiver = crosSupport.Value.GetCROSReception(ActiveFittingSessionId);
        }
    }
}
