/*
 * Adapts the HAL feedback path analyzer manager, turning business-logic settings into HAL
 * settings. Analyzer events reach caller callbacks only while a start call is running. StartAsync
 * gets a wrapper for the session and callbacks pair, subscribes it, awaits the HAL start, and then
 * unsubscribes it whether the start succeeded or failed. The noise, risk and stop calls pass
 * straight through.
 */
using Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    [Export("HalManagerAdapter", typeof (IFeedbackPathAnalyzerManager), IsSingleton = true)]
    internal class FeedbackPathAnalyzerManagerAdapter : IFeedbackPathAnalyzerManager
    {
        /// <summary>
        /// The key includes the callbacks object itself. Two callers starting one session with
        /// different callbacks get separate wrappers, while passing the same object again uses the
        /// same key.
        /// </summary>
        private readonly WrappedCallbackStorage<(string sessionId, BusinessLogic.HardwareAbstractionFacade.IFeedbackPathAnalyzerCallbacks callbacks), FeedbackPathAnalyzerCallbacksWrapper> wrappedFeedbackPathAnalyzerCallbacks;
        private readonly Syrora.MpHal.FeedbackPathAnalyzerManager.IFeedbackPathAnalyzerManager feedbackPathAnalyzerManager;

        [ImportingConstructor]
        public FeedbackPathAnalyzerManagerAdapter(Syrora.MpHal.FeedbackPathAnalyzerManager.IFeedbackPathAnalyzerManager feedbackPathAnalyzerManager)
        {
            this.wrappedFeedbackPathAnalyzerCallbacks = new WrappedCallbackStorage<(string sessionId, BusinessLogic.HardwareAbstractionFacade.IFeedbackPathAnalyzerCallbacks callbacks), FeedbackPathAnalyzerCallbacksWrapper>();
            this.feedbackPathAnalyzerManager = feedbackPathAnalyzerManager;
        }

        public Task<double> GetBackgroundNoiseLevelAsync(string sessionId, string port)
        {
            return feedbackPathAnalyzerManager.GetBackgroundNoiseLevelAsync(sessionId, port);
        }

        public Task<Dictionary<string, string>> GetFeedbackRiskIndicationAsync(string sessionId, params string[] ports)
        {
            return feedbackPathAnalyzerManager.GetFeedbackRiskIndicationAsync(sessionId, ports);
        }

        public async Task StartAsync(string sessionId, AnalyzerSettings[] settings, BusinessLogic.HardwareAbstractionFacade.IFeedbackPathAnalyzerCallbacks callbacks)
        {
            // With null callbacks nothing is wrapped, stored or subscribed, and the analyzer
            // starts with no listener from this adapter.
            var nativeCallback = callbacks != null ? wrappedFeedbackPathAnalyzerCallbacks.GetOrAddHalWrappedCallback((sessionId, callbacks), callbacks.ApplyHalWrapping()) : null;

            nativeCallback?.SubscribeToEvents(feedbackPathAnalyzerManager, sessionId);

            try
            {
                await feedbackPathAnalyzerManager.StartAsync(sessionId, settings?.ToHalType()).ConfigureAwait(false);
            }
            finally
            {
                // Runs on success and on failure, so callbacks see only events raised before
                // StartAsync completes. StopAsync therefore has no subscription to undo.
                nativeCallback?.UnsubscribeFromEvents(feedbackPathAnalyzerManager);
            }
        }

        public Task StopAsync(string sessionId)
        {
            return feedbackPathAnalyzerManager.StopAsync(sessionId);
        }
    }
}
