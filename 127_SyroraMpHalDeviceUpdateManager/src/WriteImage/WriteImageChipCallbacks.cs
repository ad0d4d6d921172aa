using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;

namespace Syrora.MpHal.DeviceUpdateManager.WriteImage
{
    /// <summary>
    /// Class for handling chip callbacks.
    /// </summary>
    internal class WriteImageChipCallbacks : IChipCallbacks
    {
        /// <summary>
        /// Chip callbacks arrive for every subscribed session and port, so these two fields decide
        /// which errors belong to this write.
        /// </summary>
        private readonly IWriteImageEventCallbackHandler writeImageEventCallbackHandler;
        private readonly string sessionId;
        private readonly string port;

        /// <summary>
        /// Initializes a new instance of the <see cref="WriteImageChipCallbacks"/> class.
        /// </summary>
        /// <param name="writeImageEventCallbackHandler">Device manager implementation.</param>
        /// <param name="sessionId">Session id.</param>
        /// <param name="port">Port string.</param>
        public WriteImageChipCallbacks(
            IWriteImageEventCallbackHandler writeImageEventCallbackHandler,
            string sessionId,
            string port)
        {
            // An empty session id or port would never match a real callback, so both are rejected
            // up front with ArgumentNullException even when the value is only empty.
            if (string.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            if (string.IsNullOrEmpty(port))
            {
                throw new ArgumentNullException(nameof(port));
            }

            this.writeImageEventCallbackHandler = writeImageEventCallbackHandler ?? throw new ArgumentNullException(nameof(writeImageEventCallbackHandler));

            this.sessionId = sessionId;
            this.port = port;
        }

        /// <inheritdoc/>
        public void ConnectionStateChanged(string sessionId, string port, ConnectionState connectionState)
        {
            // reacting to this event is not needed
        }

        /// <inheritdoc/>
        public void CommunicationError(string sessionId, string port, string errorId, string infoMessage, bool recoverable, AdditionalErrorInformation additionalErrorInformation)
        {
            // Only errors for this exact session and port are forwarded; errors from other devices
            // sharing the chip service are dropped here.
            if (port == this.port && sessionId == this.sessionId)
            {
                // The recoverable flag and additional error information are not passed on; clients
                // see only the error id and message.
                writeImageEventCallbackHandler.WriteImageError(sessionId, port, errorId, infoMessage);
            }
        }

        /// <inheritdoc/>
        public void CommunicationStatesChanged(string sessionId, string port, CommunicationStates communicationStates)
        {
            // reacting to this event is not needed
        }

        /// <inheritdoc/>
        public void ProgramChanged(string sessionId, string port, string program)
        {
            // reacting to this event is not needed
        }

        /// <inheritdoc/>
        public void BleConnectionStateChanged(string sessionId, string port, bool connected)
        {
            // reacting to this event is not needed
        }

        /// <inheritdoc/>
        public void BleBondingStateChanged(string sessionId, string port, ChipBluetoothBond bluetoothBond)
        {
            // reacting to this event is not needed
        }

        /// <inheritdoc/>
        public void CharacteristicValueChanged(string sessionId, string port, CharacteristicValue characteristicValue)
        {
            // reacting to this event is not needed
        }

        /// <inheritdoc/>
        public void EventReceived(string sessionId, string port, int serviceId, byte eventId, byte sequenceNumber, IReadOnlyDictionary<string, object> output)
        {
            // reacting to this event is not needed
        }

        /// <inheritdoc/>
        public Task MediumReassigned(string sessionId)
        {
            // Nothing to do on reassignment, but a completed task must be returned so awaiting
            // callers do not hang.
            return Task.CompletedTask;
        }
    }
}
