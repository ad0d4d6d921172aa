using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.DeviceUpdateManager;

namespace Syrora.MpHal.DeviceUpdateManager.DeviceUpdate
{
    /// <summary>
    /// Bridges chip service callbacks for one session and port into device update events. Every
    /// event is stamped with the current update token and the state info that was last set.
    /// </summary>
    public class DeviceUpdateMediator : IDeviceUpdateMediator, IChipCallbacks
    {
        private readonly IDeviceUpdateEventCallbackHandler deviceUpdateEventCallbackHandler;
        private readonly IChipService chipService;
        private readonly string sessionId;
        private readonly string port;

        private DeviceUpdateStateName currentStateName;
        private DateTime currentStateEntryTime;
        private Guid updateToken;

        public DeviceUpdateMediator(string sessionId, string port, IChipService chipService, IDeviceUpdateEventCallbackHandler deviceUpdateEventCallbackHandler)
        {
            // Null and empty strings are both rejected, and both raise ArgumentNullException.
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
            this.chipService = chipService ?? throw new ArgumentNullException(nameof(chipService));
            this.deviceUpdateEventCallbackHandler = deviceUpdateEventCallbackHandler ?? throw new ArgumentNullException(nameof(deviceUpdateEventCallbackHandler));
        }

        /// <inheritdoc/>
        public void Subscribe(Guid updateToken)
        {
            // Registers this object for chip callbacks on the whole session. Callbacks for other
            // ports are filtered out in the handlers.
            chipService.Subscribe(this.sessionId, this);
            // The token is stored after subscribing, so a callback arriving in between carries the
            // previous token.
            this.updateToken = updateToken;
        }

        /// <inheritdoc/>
        public void Unsubscribe()
        {
            chipService.Unsubscribe(this.sessionId, this);
            // After unsubscribing, events raised through the Raise methods report Guid.Empty as
            // the token string.
            this.updateToken = Guid.Empty;
        }

        /// <inheritdoc/>
        public void SetDeviceUpdateStateInfo(DeviceUpdateStateName stateName, DateTime stateEntryTime)
        {
            // Callers must set this before raising events. Until then, events carry the enum's
            // default value and DateTime.MinValue.
            currentStateName = stateName;
            currentStateEntryTime = stateEntryTime;
        }

        /// <inheritdoc/>
        public void RaiseInternalUpdateStatusChanged(DeviceUpdateStatus status)
        {
            UpdateStatusChangedEventArgs eventData = new UpdateStatusChangedEventArgs(
                sessionId,
                port,
                status,
                this.updateToken.ToString(),
                this.currentStateName,
                this.currentStateEntryTime);

            this.deviceUpdateEventCallbackHandler.UpdateStatusChanged(eventData);
        }

        /// <inheritdoc/>
        public void RaiseInternalUpdateProgressChanged(UpdateProgress progress)
        {
            UpdateProgressChangedEventArgs eventData = new UpdateProgressChangedEventArgs(
                sessionId,
                port,
                progress,
                this.updateToken.ToString(),
                this.currentStateName,
                this.currentStateEntryTime);

            this.deviceUpdateEventCallbackHandler.UpdateProgressChanged(eventData);
        }

        /// <inheritdoc />
        public void CommunicationError(string sessionId, string port, string errorId, string? infoMessage, bool recoverable, AdditionalErrorInformation? additionalErrorInformation)  // IChipCallbacks
        {
            // The chip service delivers errors for every port of the session, so only errors
            // matching both this port and this session are forwarded.
            if (port != this.port || sessionId != this.sessionId)
            {
                return;
            }

            UpdateErrorEventArgs eventData = new UpdateErrorEventArgs(
                sessionId,
                port,
                errorId,
                infoMessage,
                additionalErrorInformation?.ToString(),
                recoverable,
                this.updateToken.ToString(),
                this.currentStateName,
                this.currentStateEntryTime);
            
            this.deviceUpdateEventCallbackHandler.UpdateError(eventData);
        }

        /// <inheritdoc />
        public void ConnectionStateChanged(string sessionId, string port, ConnectionState connectionState)   // IChipCallbacks
        {
            // Currently not supported to pass event details to the user through event args.                 
        }

        /// <inheritdoc />
        public void CommunicationStatesChanged(string sessionId, string port, CommunicationStates communicationStates)   // IChipCallbacks
        {
            // Currently not supported to pass event details to the user through event args.    
        }

        /// <inheritdoc />
        public void ProgramChanged(string sessionId, string port, string program)   // IChipCallbacks
        {
            // Currently not supported to pass event details to the user through event args.   
        }

        /// <inheritdoc />
        public void BleBondingStateChanged(string sessionId, string port, ChipBluetoothBond bluetoothBond)   // IChipCallbacks
        {
            // Currently not supported to pass event details to the user through event args.  
        }

        /// <inheritdoc />
        public void BleConnectionStateChanged(string sessionId, string port, bool connected)   // IChipCallbacks
        {
            // Currently not supported to pass event details to the user through event args.
        }

        /// <inheritdoc />
        public void CharacteristicValueChanged(string sessionId, string port, CharacteristicValue characteristicValue)   // IChipCallbacks
        {
            // Currently not supported to pass event details to the user through event args.
        }

        /// <inheritdoc />
        public void EventReceived(string sessionId, string port, int serviceId, byte eventId, byte sequenceNumber, IReadOnlyDictionary<string, object>? output)    // IChipCallbacks
        {
            // Currently not supported to pass event details to the user through event args.
        }

        /// <inheritdoc />
        public Task MediumReassigned(string sessionId)    // IChipCallbacks
        {
            // There is nothing to do on reassignment, and an already completed task is returned so
            // that callers can await it.
            return Task.CompletedTask;
        }
    }
}
