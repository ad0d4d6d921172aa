/*
 * Mutes or unmutes one side of an instrument on request and calls the caller's callback once that
 * state is reached. If the instrument is already in the wanted state, or the session has no
 * connection, the callback runs at once. Otherwise the callback is queued under the target state
 * and an asynchronous mute request is sent. When that request completes, the queue for the
 * requested state is run and cleared. As a connection callback sink, the class also flushes both
 * queues on a communication error and ignores every other connection notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.HIConnection;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    [Export(typeof(IConnectionFacade), IsSingleton = true)]
    [Export("ConnectionCallbacksDeviceCallback", typeof(IHIConnectionCallbacks), IsSingleton = true)]
    internal class ConnectionFacade : IConnectionFacade, IHIConnectionCallbacks
    {
        protected ILogging Logging = null;
        private readonly IUtilityManagerFacade utilityManagerFacade;
        protected IFittingManagerFacade FittingManagerFacade;
        private readonly IMediumConnectionStorage mediumConnectionStorage;

        //Mute/Unmute stuff
        private readonly Dictionary<bool, List<Action>> pendingActionsMuteChanged = new Dictionary<bool, List<Action>>()
            {{true, new List<Action>()}, {false, new List<Action>()}}; //the connection can contain multiple muteCallbacks when muting/unmuting and waiting for the crypto status muted/unmuted

        [ImportingConstructor]
        public ConnectionFacade(
            IUtilityManagerFacade utilityManagerFacade,
            IFittingManagerFacade fittingManagerFacade,
            IMediumConnectionStorage mediumConnectionStorage,
            [Instance(IsOptional = true)] ILogging<ConnectionFacade> logging = null)
        {
            this.utilityManagerFacade = utilityManagerFacade;
            this.FittingManagerFacade = fittingManagerFacade;
            this.mediumConnectionStorage = mediumConnectionStorage;
            Logging = logging;
        }

        public void MuteInstrument(string fittingSessionId, StrictSide side, Action callback)
        {
            ChangeMuteState(fittingSessionId, side, true, callback);
        }

        public void UnmuteInstrument(string fittingSessionId, StrictSide side, Action callback)
        {
            ChangeMuteState(fittingSessionId, side, false, callback);
        }

        private void ChangeMuteState(string fittingSessionId, StrictSide side, bool newState, Action callback)
        {
            if (NeedsChangingMuteState(fittingSessionId, side, newState))
            {
                // The callback is queued before SetMuted so that a completion arriving during that
                // call still finds it.
                pendingActionsMuteChanged[newState].Add(callback);
                SetMuted(fittingSessionId, side, newState);
            }
            else
            {
                callback();
            }
        }

        private bool NeedsChangingMuteState(string fittingSessionId, StrictSide side, bool toStateOfValue)
        {
            bool result = false;
            // Without a connection for the session this returns false, so ChangeMuteState runs the
            // callback at once and mutes nothing.
            if (mediumConnectionStorage.TryFindMediumConnectionForRead(fittingSessionId, out var connection))
            {
                result = utilityManagerFacade.IsMuted(connection, side) != toStateOfValue;
            }

            return result;
        }

        private void SetMuted(string fittingSessionId, StrictSide side, bool value)
        {
            // If the connection is gone by now, no request is sent and the queued callback waits
            // for a later completion to the same state or a communication error.
            if (!mediumConnectionStorage.TryFindMediumConnectionForRead(fittingSessionId, out var connection))
                return;
            utilityManagerFacade.SetMutedAsync(connection, side, value, () => MuteStateChanged(value));
        }

        private void MuteStateChanged(bool isInstrumentMuted)
        {
            // The snapshot lets the list be cleared before the actions run. Every callback queued
            // for this state runs, whichever session or side queued it.
            var actions = pendingActionsMuteChanged[isInstrumentMuted].ToArray();

            // Clearing before the loop keeps callbacks a running action adds for the same state.
            pendingActionsMuteChanged[isInstrumentMuted].Clear();

            foreach (var action in actions)
            {
                action();
            }
        }

        /// <summary>
        /// Deliberately empty: connection state changes do not release pending mute callbacks.
        /// </summary>
        public void ConnectionStateChanged(string sessionId, string port, ConnectionState connectionState)
        {
        }

        public void CommunicationError(string sessionId, string port, string errorId, string infoMessage,
            bool recoverable, AdditionalErrorInformation additionalErrorInformation)
        {
            // Both queues are drained whatever the sessionId or port, so waiting callers are
            // released even though their mute change may not have happened.
            foreach (var isMuted in pendingActionsMuteChanged.Keys)
            {
                var actions = pendingActionsMuteChanged[isMuted].ToArray();
                pendingActionsMuteChanged[isMuted].Clear();

                foreach (var action in actions)
                {
                    action();
                }
            }
        }

        public void CommunicationStatesChanged(string sessionId, string port, CommunicationStates communicationStates)
        {
        }

        public void ProgramChanged(string sessionId, string port, string program)
        {
        }

        public void BleConnectionStateChanged(string sessionId, string port, BleConnectionState bleConnectionState)
        {
        }

        public void BleBondingStateChanged(string sessionId, string port, BondingState bondingState)
        {
        }
    }
}
