using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// The callback used when emitting events from the hearing instrument chip service
    /// </summary>
    public interface IChipCallbacks
    {
        /// <summary>
        /// Every callback is keyed by session and port so that a single subscriber can serve many
        /// instruments.
        /// </summary>
        void ConnectionStateChanged(string sessionId, string port, ConnectionState connectionState);

        /// <summary>
        /// errorId is passed as a string rather than an ErrorId; recoverable tells the consumer
        /// whether the connection may continue.
        /// </summary>
        void CommunicationError(
            string sessionId,
            string port,
            string errorId,
            string infoMessage,
            bool recoverable,
            AdditionalErrorInformation additionalErrorInformation = null);

        /// <summary>
        /// Receives the combined flag value, not one change at a time.
        /// </summary>
        void CommunicationStatesChanged(string sessionId, string port, CommunicationStates communicationStates);

        void ProgramChanged(string sessionId, string port, string program);

        void BleConnectionStateChanged(string sessionId, string port, bool connected);

        void BleBondingStateChanged(string sessionId, string port, ChipBluetoothBond bluetoothBond);

        void CharacteristicValueChanged(string sessionId, string port, CharacteristicValue characteristicValue);
        /// <summary>
        /// Raw event identified by service, event id and a byte sequence number, which wraps after
        /// 255.
        /// </summary>
        void EventReceived(string sessionId, string port, int serviceId, byte eventId, byte sequenceNumber, IReadOnlyDictionary<string, object> output);

        /// <summary>
        /// Notifies the consumer when replugin of the Usb Medium has occured
        /// </summary>
        /// <returns></returns>
        Task MediumReassigned(string sessionId);
    }
}
