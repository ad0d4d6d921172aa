/*
 * Adapts chip-service callbacks to an IHiConnectionEventCallbackHandler. Each forwarding method
 * converts the chip-service argument types to the handler's types and passes session id and port
 * through unchanged. Characteristic values, received events and medium reassignment are accepted
 * and ignored. Equality is by the handler instance, so two adapters over the same handler compare
 * equal and hash alike.
 */
using System;
using System.Collections.Generic;
using Syrora.MpHal.ChipService;

namespace Syrora.MpHal.HIConnectionManager
{
    /// <summary>
    /// Implements chip callbacks for HIConnectionManager.
    /// </summary>
    public class HIConnectionManagerChipCallbacks : Syrora.MpHal.ChipService.IChipCallbacks, IEquatable<HIConnectionManagerChipCallbacks>
    {
        /// <summary>
        /// Never null after construction, which Equals and GetHashCode rely on.
        /// </summary>
        readonly IHiConnectionEventCallbackHandler hiConnectionEventCallbackHandler;

        /// <summary>
        /// Create new HIConnectionManagerChipCallbacks.
        /// </summary>
        /// <param name="hiConnectionEventCallbackHandler">Hi connection event callback handler</param>
        public HIConnectionManagerChipCallbacks(IHiConnectionEventCallbackHandler hiConnectionEventCallbackHandler)
        {
            this.hiConnectionEventCallbackHandler = hiConnectionEventCallbackHandler ?? throw new ArgumentNullException(nameof(hiConnectionEventCallbackHandler));
        }

        /// <inheritdoc />
        public void ConnectionStateChanged(string sessionId, string port, Syrora.MpHal.ChipService.ConnectionState connectionState)
        {
            hiConnectionEventCallbackHandler.ConnectionStateChanged(sessionId, port, connectionState.Convert());
        }

        /// <inheritdoc />
        public void CommunicationError(string sessionId, string port, string errorId, string infoMessage, bool recoverable, Syrora.MpHal.ChipService.AdditionalErrorInformation additionalErrorInformation)
        {
            // The null-conditional keeps a missing AdditionalErrorInformation as null instead of
            // converting it.
            hiConnectionEventCallbackHandler.CommunicationError(sessionId, port, errorId, infoMessage, recoverable, additionalErrorInformation?.Convert());
        }

        /// <inheritdoc />
        public void CommunicationStatesChanged(string sessionId, string port, Syrora.MpHal.ChipService.CommunicationStates communicationStates)
        {
            hiConnectionEventCallbackHandler.CommunicationStatesChanged(sessionId, port, communicationStates.Convert());
        }

        /// <inheritdoc />
        public void ProgramChanged(string sessionId, string port, string program)
        {
            hiConnectionEventCallbackHandler.ProgramChanged(sessionId, port, program);
        }

        /// <inheritdoc />
        public void BleConnectionStateChanged(string sessionId, string port, bool connected)
        {
            // The chip reports the BLE connection as a bool; true maps to Connected and false to
            // Disconnected.
            hiConnectionEventCallbackHandler.BleConnectionStateChanged(sessionId, port, connected ? BleConnectionState.Connected : BleConnectionState.Disconnected);
        }

        /// <inheritdoc />
        public void BleBondingStateChanged(string sessionId, string port, ChipBluetoothBond bluetoothBond)
        {
            hiConnectionEventCallbackHandler.BleBondingStateChanged(sessionId, port, bluetoothBond.ToBondingState());
        }

        /// <inheritdoc />
        public void CharacteristicValueChanged(string sessionId, string port, CharacteristicValue characteristicValue)
        {
            // Ignored: characteristic value changes are not forwarded to the handler.
            return;
        }

        /// <inheritdoc />
        public void EventReceived(string sessionId, string port, int serviceId, byte eventId, byte sequenceNumber, IReadOnlyDictionary<string, object> output)
        {
            // Also ignored; the service, event and sequence values are dropped.
            return;
        }

        /// <inheritdoc />
        public System.Threading.Tasks.Task MediumReassigned(string sessionId)
        {
            // Returns an already completed task, so a caller that awaits it continues at once.
            return System.Threading.Tasks.Task.CompletedTask;
        }

        #region Equality members

        /// <inheritdoc />
        public bool Equals(HIConnectionManagerChipCallbacks other)
        {
            // Compares handler references, because operator == on an interface type is reference
            // equality. A null other gives false because this handler is never null.
            return this.hiConnectionEventCallbackHandler == other?.hiConnectionEventCallbackHandler;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            // Requires the exact runtime type, so an instance of a derived class never equals a
            // base instance, even with the same handler.
            if (GetType() != obj?.GetType())
            {
                return false;
            }

            return Equals(obj as HIConnectionManagerChipCallbacks);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Matches Equals: adapters with the same handler instance get the same hash code.
            return this.hiConnectionEventCallbackHandler.GetHashCode();
        }

        #endregion
    }
}
