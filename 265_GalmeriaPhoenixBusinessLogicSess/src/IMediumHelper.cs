/*
 * Declares internal operations on instrument medium connections. They find a connection for
 * reading, disconnect an instrument, and move connection and detection data between sessions.
 */
namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    // using Galmeria.Phoenix.BusinessLogic.Instrument;
    using Galmeria.Phoenix.Composition;

    internal interface IMediumHelper
    {
        /// <summary>
        /// Follows the try pattern: false means no connection was found for the session id.
        /// </summary>
        bool TryFindMediumConnectionForRead(string sessionId, out MediumConnectionSession mediumConnectionSession);
        Task DisconnectInstrument(string sessionId);
        /// <summary>
        /// The argument order is destination first, unlike the SessionData methods, which take
        /// source first.
        /// </summary>
        void TransferMediumConnection(string destinationSessionId, string sourceSessionId);
        void ValidateInstrumentConnection(SessionData sourceSession, SessionData destinationSession);
        void TransferCommunicationMediumDetectionData(SessionData sourceSession, SessionData destinationSession);
    }
}
