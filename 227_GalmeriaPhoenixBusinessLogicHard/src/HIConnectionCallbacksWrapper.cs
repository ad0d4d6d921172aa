/*
 * Relays connection events from a HAL connection manager to a Phoenix callback object for one
 * session. The session id is fixed at construction. SubscribeToEvents attaches one private handler
 * to each of six manager events, and UnsubscribeFromEvents detaches the same handlers, so both
 * calls must be given the same manager to stop delivery. Each handler drops events whose session
 * id differs from the wrapper's, whatever their port, and forwards the rest with enum and
 * error-information values converted to Phoenix types.
 */
using System;
using Syrora.MpHal.HIConnectionManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal class HIConnectionCallbacksWrapper
    {
        private readonly IHIConnectionCallbacks hiConnectionCallbacks;        
        /// <summary>
        /// Compared with each event's session id, so events from other sessions on the same manager
        /// are ignored.
        /// </summary>
        private readonly String sessionId;

        public HIConnectionCallbacksWrapper(String sessionId, IHIConnectionCallbacks hiConnectionCallbacks)
        {
            this.hiConnectionCallbacks = hiConnectionCallbacks;
            this.sessionId = sessionId;
        }

        /// <summary>
        /// Calling this twice on the same manager adds each handler twice, so each event is
        /// forwarded twice until it is unsubscribed as often.
        /// </summary>
        public void SubscribeToEvents(global::Syrora.MpHal.HIConnectionManager.IHIConnectionManager hiConnectionManager)
        {
            hiConnectionManager.CommunicationStateChanged += this.OnCommunicationStateChanged;
            hiConnectionManager.ConnectionStateChanged += this.OnConnectionStateChanged;
            hiConnectionManager.CommunicationError += this.OnCommunicationError;
            hiConnectionManager.ProgramChanged += this.OnProgramChanged;
            hiConnectionManager.BleConnectionStateChanged += this.OnBleConnectionStateChanged;
            hiConnectionManager.BleBondingStateChanged += this.OnBleBondingStateChanged;
        }

        public void UnsubscribeFromEvents(global::Syrora.MpHal.HIConnectionManager.IHIConnectionManager hiConnectionManager)
        {
            hiConnectionManager.CommunicationStateChanged -= this.OnCommunicationStateChanged;
            hiConnectionManager.ConnectionStateChanged -= this.OnConnectionStateChanged;
            hiConnectionManager.CommunicationError -= this.OnCommunicationError;
            hiConnectionManager.ProgramChanged -= this.OnProgramChanged;
            hiConnectionManager.BleConnectionStateChanged -= this.OnBleConnectionStateChanged;
            hiConnectionManager.BleBondingStateChanged -= this.OnBleBondingStateChanged;
        }

        private void OnCommunicationStateChanged(object sender, CommunicationStatesChangedEventArgs e)
        {
            if (this.sessionId == e.SessionId)
            {
                // The converted state is unwrapped with .Value, so the conversion must produce a
                // value for every HAL state received.
                this.hiConnectionCallbacks.CommunicationStatesChanged(e.SessionId, e.Port, e.CommunicationStates.ToPhoenixType().Value);
            }
        }

        private void OnConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            if (this.sessionId == e.SessionId)
            {
                this.hiConnectionCallbacks.ConnectionStateChanged(e.SessionId, e.Port, e.ConnectionState.ToPhoenixType().Value);
            }
        }
        
        private void OnCommunicationError(object sender, CommunicationErrorEventArgs e)
        {
            if (this.sessionId == e.SessionId)
            {
                // Additional error information is optional: null stays null, and any other value
                // is converted.
                this.hiConnectionCallbacks.CommunicationError(e.SessionId, e.Port, e.ErrorId, e.InfoMessage, e.Recoverable, e.AdditionalErrorInformation?.ToPhoenixType());
            }
        }

        private void OnProgramChanged(object sender, ProgramChangedEventArgs e)
        {
            if (this.sessionId == e.SessionId)
            {
                // The program value is passed on unconverted.
                this.hiConnectionCallbacks.ProgramChanged(e.SessionId, e.Port, e.Program);
            }
        }
        
        private void OnBleConnectionStateChanged(object sender, BleConnectionStateChangedEventArgs e)
        {
            if (this.sessionId == e.SessionId)
            {
                this.hiConnectionCallbacks.BleConnectionStateChanged(e.SessionId, e.Port, e.BleConnectionState.ToPhoenixType().Value);
            }
        }

        private void OnBleBondingStateChanged(object sender, BleBondingStateChangedEventArgs e)
        {
            if (this.sessionId == e.SessionId)
            {
                this.hiConnectionCallbacks.BleBondingStateChanged(e.SessionId, e.Port, e.BondingState.ToPhoenixType().Value);
            }
        }
    }
}
