using Syrora.MpHal.FeedbackPathAnalyzerManager;

using Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer;
using MeasurementQuality = Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer.MeasurementQuality;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Contains extension methods to apply the <see cref="FeedbackPathAnalyzerCallbacksWrapper"/>.
    /// </summary>
    internal static class FeedbackPathAnalyzerCallbacksExtensions
    {
        /// <summary>
        /// Applies the <see cref="FeedbackPathAnalyzerCallbacksWrapper"/> to the provided <see cref="IFeedbackPathAnalyzerCallbacks"/>.
        /// </summary>
        /// <param name="feedbackPathAnalyzerCallbacks">The <see cref="IFeedbackPathAnalyzerCallbacks"/> to pass it through.</param>
        /// <returns>The <see cref="FeedbackPathAnalyzerCallbacksWrapper"/> paired with the provided <see cref="IFeedbackPathAnalyzerCallbacks"/>.</returns>
        internal static FeedbackPathAnalyzerCallbacksWrapper ApplyHalWrapping(this IFeedbackPathAnalyzerCallbacks feedbackPathAnalyzerCallbacks)
        {
            return new FeedbackPathAnalyzerCallbacksWrapper(feedbackPathAnalyzerCallbacks);
        }
    }

    /// <summary>
    /// Wraps known <see cref="IFeedbackPathAnalyzerCallbacks"/>.
    /// </summary>
    internal class FeedbackPathAnalyzerCallbacksWrapper
    {
        /// <summary>
        /// The contained <see cref="IFeedbackPathAnalyzerCallbacks"/>.
        /// </summary>
        private readonly IFeedbackPathAnalyzerCallbacks feedbackPathAnalyzerCallbacks;

        /// <summary>
        /// The session id that limits the event handler to filter out events not for the current session.
        /// </summary>
        private string sessionId;

        /// <summary>
        /// Initializes a new instance of the <see cref="FeedbackPathAnalyzerCallbacksWrapper"/>.
        /// </summary>
        /// <param name="feedbackPathAnalyzerCallbacks">The callbacks that should be accessed safely.</param>
        public FeedbackPathAnalyzerCallbacksWrapper(IFeedbackPathAnalyzerCallbacks feedbackPathAnalyzerCallbacks)
        {
            this.feedbackPathAnalyzerCallbacks = feedbackPathAnalyzerCallbacks;
        }

        /// <summary>
        /// Subscribes to underlying HAL events.
        /// </summary>
        /// <param name="feedbackPathAnalyzerManager">The FeedbackPathAnalyzerManager.</param>
        /// <param name="sessionId">The session id to listen for.</param>
        public void SubscribeToEvents(global::Syrora.MpHal.FeedbackPathAnalyzerManager.IFeedbackPathAnalyzerManager feedbackPathAnalyzerManager, string sessionId)
        {
            // Any event carrying a different session id is dropped after this point.
            this.sessionId = sessionId;

            // Subscribes to relevant events
            feedbackPathAnalyzerManager.FeedbackPathMeasured += this.OnFeedbackPathMeasured;
            // Subscribing twice would forward every measurement twice.
            feedbackPathAnalyzerManager.FeedbackPathStatusChanged += this.OnFeedbackPathStatusChanged;
        }

        /// <summary>
        /// Unsubscribes to underlying HAL events.
        /// </summary>
        /// <param name="feedbackPathAnalyzerManager">The FeedbackPathAnalyzerManager.</param>
        public void UnsubscribeFromEvents(global::Syrora.MpHal.FeedbackPathAnalyzerManager.IFeedbackPathAnalyzerManager feedbackPathAnalyzerManager)
        {
            // Unsubscribes to the relevant events.
            feedbackPathAnalyzerManager.FeedbackPathMeasured -= this.OnFeedbackPathMeasured;
            feedbackPathAnalyzerManager.FeedbackPathStatusChanged -= this.OnFeedbackPathStatusChanged;
        }

        /// <summary>
        /// Handles <see cref="IFeedbackPathAnalyzerManager.FeedbackPathMeasured"/>.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="FeedbackPathMeasuredEventArgs"/> instance containing the event data.</param>
        private void OnFeedbackPathMeasured(object sender, FeedbackPathMeasuredEventArgs e)
        {
            if (this.sessionId == e.SessionId)
            {
                // Only the session id is checked, so measurements from every port of the session
                // pass. A null result is forwarded as null.
                this.feedbackPathAnalyzerCallbacks.FeedbackPathMeasured(e.SessionId, e.Port, e.Result?.ToPhoenixType(), e.RemainingTime);
            }
        }

        /// <summary>
        /// Handles <see cref="IFeedbackPathAnalyzerManager.FeedbackPathStatusChanged"/>.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="FeedbackPathStatusChangedEventArgs"/> instance containing the event data.</param>
        private void OnFeedbackPathStatusChanged(object sender, FeedbackPathStatusChangedEventArgs e)
        {
            if (this.sessionId == e.SessionId)
            {
                // The status is unwrapped with .Value, so a status with no Phoenix equivalent
                // throws inside the event raise.
                this.feedbackPathAnalyzerCallbacks.StatusChanged(e.SessionId, e.Status.ToPhoenixType().Value, e.RemainingTime);
            }
        }
    }
}
