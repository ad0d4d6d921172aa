namespace Syrora.MpHal.FeedbackPathAnalyzerManager
{
    /// <summary>
    /// Builds one controller per session ID. Each call returns the controller that serves the given
    /// session.
    /// </summary>
    internal interface IFeedbackPathAnalyzerControllerFactory
    {
        /// <summary>
        /// Creates a feedback path analyzer controller.
        /// </summary>
        /// <param name="sessionId">The session ID to create a feedback path analyzer for.</param>
        /// <returns>An instance of a feedback path analyzer controller.</returns>
        IFeedbackPathAnalyzerController Create(string sessionId);
    }
}
