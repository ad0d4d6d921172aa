namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System.Collections.Generic;
    using System.ServiceModel;
    using Syrora.AudiologyService.TransformationEngine;
    using Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer;

    /// <summary>
    /// The Feedback Path Analyzer service Interface
    /// </summary>
    [ServiceContract]
    public interface IFeedbackPathAnalyzerEngine
    {
        /// <summary>
        /// Start a measurement. If a measurement is currently in progress an exception will be returned.
        /// </summary>
        /// <param name="sideableDeviceData">The current sideable device parameters</param>
        /// <param name="sides">The requested sides to be measured</param>
        /// <param name="mediumSession">The actual medium session used</param>
        /// <param name="callbacks">The callbacks instance where events will be routed to.</param>
        [OperationContract(IsOneWay = true)]
        void StartMeasurement(
            ExportSideableDeviceDataParameters sideableDeviceData,
            Galmeria.Phoenix.StrictSide[] sides,
            MediumConnectionSession mediumSession,
            IFeedbackPathAnalyzerCallbackFacade callbacks);

        /// <summary>
        /// Stops a currently running measurement for a couple
        /// </summary>
        /// <param name="mediumSessionId">The medium session Id.</param>
        [OperationContract(IsOneWay = true)]
        void StopMeasurement(string mediumSessionId);

        /// <summary>
        /// Converts a measurement result back into a <see cref="FeedbackMeasurement"/>
        /// </summary>
        /// <param name="sessionData">The session data for the Device data</param>
        /// <param name="side">The side</param>
        /// <param name="result">The measurement result to convert</param>
        /// <returns>The FeedbackMeasurement</returns>
        [OperationContract]
        FeedbackMeasurement ConvertMeasurementResult(ExportDeviceDataParameters sessionData, Galmeria.Phoenix.StrictSide side, MeasurementResult result);

        /// <summary>
        /// Returns the background noise of the FPA device
        /// </summary>
        /// <param name="mediumSession">The medium session used</param>
        /// <param name="side">The side</param>
        /// <returns>The back ground noise</returns>
        [OperationContract]
        double GetBackgroundNoise(MediumConnectionSession mediumSession, Galmeria.Phoenix.StrictSide side);

        /// <summary>
        /// Gets the feedback status for each port.
        /// </summary>
        /// <param name="sessionId">The session Id for the requesting client.</param>
        /// <param name="ports">Sides to query</param>
        /// <returns>A dictionary mapping sides to one of the values 'risk', 'norisk' or 'unknown' (The unit block used for the FPA measurement has not been adjusted yet)</returns>
        [OperationContract]
        Dictionary<string, string> GetFeedbackRiskIndication(string sessionId, params string[] ports);

        /// <summary>
        /// Returns true if the measurement has been performed on the instrument selected
        /// </summary>
        /// <param name="instrumentSelection">The instrument selection of the fitting session.</param>
        /// <returns>True if measurement has been performed for the instrument selection.</returns>
        [OperationContract]
        bool IsMeasurementPerformedOnInstrument(Sideable<InstrumentSelectionData> instrumentSelection);
    }
}
