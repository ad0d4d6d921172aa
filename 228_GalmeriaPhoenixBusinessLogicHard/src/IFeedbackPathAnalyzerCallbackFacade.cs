namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System.ServiceModel;
    using Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer;

    /// <summary>
    /// Callbacks for remote FPA
    /// </summary>
    [ServiceContract]
    public interface IFeedbackPathAnalyzerCallbackFacade
    {
        /// <summary>
        /// Notify the client, that the measurement has reached the new status
        /// </summary>
        /// <param name="mediumSessionId">The medium session Id.</param>
        /// <param name="state">The new state of the measurement</param>
        /// <param name="remainingTime">The estimated remaining time of the measurement</param>
        [OperationContract]
        void StatusChanged(string mediumSessionId, MeasurementStatus state, int remainingTime);

        /// <summary>
        /// Notify the client, that a measurement for a side has been done
        /// </summary>
        /// <param name="mediumSessionId">The medium session Id.</param>
        /// <param name="port">The port, where the measurement has finished</param>
        /// <param name="result">the result of the measurement plus some meta info</param>
        /// <param name="remainingTime">The estimated remaining time of the measurement</param>
        [OperationContract]
        void FeedbackPathMeasured(string mediumSessionId, string port, MeasurementResult result, int remainingTime);

        /// <summary>
        /// Notifies the remaining time for the measurement changed.
        /// </summary>
        /// <param name="mediumSessionId">The medium session Id.</param>
        /// <param name="remainingTime">A new estimation for the remaining time.</param>
        [OperationContract]
        void RemainingTimeChanged(string mediumSessionId, int remainingTime);
    }
}
