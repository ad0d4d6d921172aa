/*
 * Adapts chip-service callbacks for a single device data update. Each instance is bound to one
 * session id and port. It passes matching communication errors on to an update event handler and
 * accepts every other callback without doing anything. The controller subscribes it to the chip
 * service only while an apply call runs and unsubscribes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;

namespace Syrora.MpHal.DeviceUpdateManager.DeviceDataUpdate
{
    internal class DeviceDataUpdateChipCallbacks : IChipCallbacks
    {
        private readonly IDeviceDataUpdateEventCallbackHandler deviceDataUpdateEventCallbackHandler;
        private readonly string port;
        private readonly string sessionId;

        public DeviceDataUpdateChipCallbacks(string sessionId, string port, IDeviceDataUpdateEventCallbackHandler deviceDataUpdateEventCallbackHandler)
        {
            // A null or empty session id or port throws ArgumentNullException, as does a null
            // handler, so the match in CommunicationError always compares against real values.
            if (string.IsNullOrEmpty(sessionId))
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            if (string.IsNullOrEmpty(port))
            {
                throw new ArgumentNullException(nameof(port));
            }

            this.port = port;
            this.sessionId = sessionId;
            this.deviceDataUpdateEventCallbackHandler = deviceDataUpdateEventCallbackHandler ?? throw new ArgumentNullException(nameof(deviceDataUpdateEventCallbackHandler));
        }

        public void CommunicationError(string sessionId, string port, string errorId, string infoMessage, bool recoverable, AdditionalErrorInformation additionalErrorInformation)
        {
            // Only errors for this instance's own session and port are forwarded. The recoverable
            // flag and the additional error information are dropped, so the handler receives just
            // the error id and message.
            if (port == this.port && sessionId == this.sessionId)
            {
                this.deviceDataUpdateEventCallbackHandler.UpdateError(sessionId, port, errorId, infoMessage);
            }
        }

        public void ConnectionStateChanged(string sessionId, string port, ConnectionState connectionState)
        {
        }

        public void CommunicationStatesChanged(string sessionId, string port, CommunicationStates communicationStates)
        {
        }

        public void ProgramChanged(string sessionId, string port, string program)
        {
        }

        public void BleConnectionStateChanged(string sessionId, string port, bool connected)
        {
        }

        public void BleBondingStateChanged(string sessionId, string port, ChipBluetoothBond bluetoothBond)
        {
        }

        public void CharacteristicValueChanged(string sessionId, string port, CharacteristicValue characteristicValue)
        {
        }
        public void EventReceived(string sessionId, string port, int serviceId, byte eventId, byte sequenceNumber, IReadOnlyDictionary<string, object> output)
        {
        }

        /// <summary>
        /// Nothing happens on medium reassignment; the completed task lets callers await it without
        /// delay.
        /// </summary>
        public Task MediumReassigned(string sessionId)
        {
            return Task.CompletedTask;
        }
    }
}
