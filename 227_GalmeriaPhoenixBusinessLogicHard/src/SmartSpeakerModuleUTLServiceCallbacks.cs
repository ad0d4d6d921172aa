/*
 * Receives HAL service callbacks for the smart speaker module and turns the info-changed event
 * into a notification on the fitting engine event broker. EventReceived checks the event name,
 * finds which side of the medium connection uses the reporting port, maps the medium connection id
 * to its session id and raises SmartSpeakerModuleChanged for that session and side.
 * ActivationStateChanged and CommunicationError have empty bodies. The class keeps no mutable
 * state and only reads the medium connection storage.
 */
using System;
using System.Linq;
using Syrora.MpHal.MfDServiceManager;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Class <c>SmartSpeakerModuleUTLServiceCallbacks</c> handles callbacks from the UTL service, <see cref="IMfDServiceCallbacks"/>
    /// </summary>
    [Export("SmartSpeakerModuleCallbacks", typeof(IMfDServiceCallbacks), IsSingleton = true)]
    public class SmartSpeakerModuleUTLServiceCallbacks : IMfDServiceCallbacks, ILoggable
    {
        /// <summary>
        /// The broker that receives SmartSpeakerModuleChanged when the info-changed event arrives.
        /// </summary>
        private readonly IFittingEngineEventBroker callbacks;
        /// <summary>
        /// Used both to find the side for a port and to map a medium connection id to its session
        /// id.
        /// </summary>
        private readonly IMediumConnectionStorage mediumConnectionStorage;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="callbacks"></param>
        /// <param name="mediumConnectionStorage"></param>
        /// <param name="logging"></param>
        [ImportingConstructor]
        public SmartSpeakerModuleUTLServiceCallbacks(
            IFittingEngineEventBroker callbacks,
            IMediumConnectionStorage mediumConnectionStorage,
            [Instance(IsOptional = true)] ILogging logging = null)
        {
            this.callbacks = callbacks;
            this.mediumConnectionStorage = mediumConnectionStorage;
            this.Logging = logging;
        }

        /// <summary>
        /// Implemented from <see cref="ILogging"/>, extended from <see cref="ILoggable"/>
        /// </summary>
        public ILogging Logging { get; }

        /// <summary>Callback for the HAL to receive ActivationState changes</summary>
        public void ActivationStateChanged(string sessionId, string port, ActivationState activationState)
        {
        }

        /// <summary>Service error callback.</summary>
        public void CommunicationError(string sessionId, string port, string errorId, string infoMessage, bool recoverable)
        {
        }

        /// <summary>Callback to send service events.</summary>
        public void EventReceived(string sessionId, string port, MfdServiceEvent notification)
        {
            // The name must equal the composed constant "detect_info.ssm_info_changed", compared
            // with string.Equals, which is ordinal and case-sensitive; any other event, or a port
            // that no side uses, is dropped without logging.
            if (notification.Name.Equals(SmartSpeakerModuleUTLServiceConstants.SmartSpeakerInfoChangedEvent) && this.TryGetStrictSideFromPort(sessionId, port, out var side))
            {
                // The looked-up session id is passed to the broker without a null check.
                var phoenixSession = this.mediumConnectionStorage.FindSessionIdForMediumConnectionId(sessionId);
                // Reading side.Value is safe here because TryGetStrictSideFromPort returns true
                // only after assigning a side.
                this.callbacks.SmartSpeakerModuleChanged(phoenixSession, side.Value);
            }
        }

        #region private functions
        /// <summary>
        /// Returns the first strict side, in the order StrictSides yields them, whose connection
        /// state reports the given port.
        /// </summary>
        private bool TryGetStrictSideFromPort(string mediumConnectionId, string port, out StrictSide? side)
        {
            side = null;
            // An unknown medium connection id gives false, with side left null.
            var mediumConnection = this.mediumConnectionStorage.GetMediumConnectionForRead(mediumConnectionId);
            if (mediumConnection == null)
            {
                return false;
            }
            foreach (var strictSide in mediumConnection.ConnectionState.StrictSides())
            {
                // The null-conditional skips a side that has no connection state entry instead of
                // throwing.
                if (mediumConnection.ConnectionState.Value(strictSide)?.CommunicationPort == port)
                {
                    side = strictSide;
                    return true;
                }
            }
            // No side uses this port, so the event is treated as not belonging to this connection.
            return false;
        }
        #endregion private functions
    }
}
