namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using Galmeria.Phoenix.BusinessLogic.HIConnection;
    using Galmeria.Phoenix.HalDataTypes;

    /// <summary>
    /// The detection callback interface.
    /// </summary>
    public interface IDetectionCallbacks
    {
        /// <summary>
        /// Signal that detection is done.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="errorId">The error id.</param>
        /// <param name="infoMessage">Information message.</param>
        void DetectError(string sessionId, string errorId, string infoMessage);

        /// <summary>
        /// Gets change on detect state.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="detectState">The detection state.</param>
        void DetectStateChanged(string sessionId, DetectionState detectState);

        /// <summary>
        /// Result of an instrument detection.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="instrument">The instrument detected. Abstract type, use <see cref="DetectedInstrumentBase"/> instances.</param>
        void InstrumentDetected(string sessionId, DetectedInstrumentBase instrument);
    }
}
