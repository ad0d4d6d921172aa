namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer;

    /// <summary>
    /// The Callback Interface for the client to be notifed about Feedback Path Analyzer (FPA) events
    /// </summary>
    public interface IFeedbackPathAnalyzerCallbacks
    {
        /// <summary>
        /// Notify the client, that the measurement has reached the new status
        /// </summary>
        /// <param name="sessionId">The session Id for the measurement</param>
        /// <param name="status">The new status of the measurement</param>
        /// <param name="remainingTime">The estimated remaining time of the measurement</param>
        void StatusChanged(string sessionId, MeasurementStatus status, int remainingTime);

        /// <summary>
        /// Notify the client, that a measurement for a side has been done
        /// </summary>
        /// <param name="sessionId">The session Id for the measurement</param>
        /// <param name="port">The port, where the measurement has finished</param>
        /// <param name="result">the result of the measurement plus some meta info</param>
        /// <param name="remainingTime">The estimated remaining time of the measurement</param>
        void FeedbackPathMeasured(string sessionId, string port, MeasurementResult result, int remainingTime);
    }
}
