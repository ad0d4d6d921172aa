using Galmeria.Phoenix.BusinessLogic.HIConnection;
using Galmeria.Phoenix.BusinessLogic.MediumDetection;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Notifications raised per session and port while an instrument connection is in use. They can
    /// arrive at any time after Subscribe, so implementations must cope with events for ports they
    /// no longer track. In CommunicationError the recoverable flag tells the receiver whether the
    /// connection may continue. BLE connection and bonding states are reported separately from the
    /// general connection state, so an implementation should not infer one from the other.
    /// </summary>
    public interface IHIConnectionCallbacks
    {
        /// <summary>
        /// Notifies about changes in the connection state
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <param name="connectionState"></param>
        void ConnectionStateChanged(string sessionId, string port, ConnectionState connectionState);

        /// <summary>
        /// Notifies when an unrecoverable hi communication error occurred
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <param name="errorId"></param>
        /// <param name="infoMessage"></param>
        /// <param name="recoverable"></param>
        /// <param name="additionalErrorInformation"></param>
        void CommunicationError(string sessionId, string port, string errorId, string infoMessage, bool recoverable, AdditionalErrorInformation additionalErrorInformation);

        /// <summary>
        /// Notifies when the communication states changes for the HIConnection channel
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <param name="communicationStates"></param>
        void CommunicationStatesChanged(string sessionId, string port, CommunicationStates communicationStates);

        /// <summary>
        /// Notify when the program has changed on the instrument
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <param name="program"></param>
        void ProgramChanged(string sessionId, string port, string program);

        /// <summary>
        /// Notifies about changes in the connection state
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <param name="bleConnectionState"></param>
        void BleConnectionStateChanged(string sessionId, string port, BleConnectionState bleConnectionState);

        /// <summary>
        /// Notifies about changes in the bonding state of the bluetooth streaming interface.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <param name="bondingState"></param>
        void BleBondingStateChanged(string sessionId, string port, BondingState bondingState);
    }
}
