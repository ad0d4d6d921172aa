/*
 * Handles callbacks from the MfD service for spoken notification operations. When a communication
 * error arrives, it looks up the session's medium connection to find which side uses the reporting
 * port. It tells the fitting engine event broker that the operation failed for that side, then
 * logs the error. Activation state changes are only logged, and received events are ignored.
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
    /// Exported as a single shared instance, so one object and its injected broker and storage
    /// serve callbacks for every session.
    /// </summary>
    [Export("SpokenNotificationCallbacks", typeof(IMfDServiceCallbacks), IsSingleton = true)]
    public class SpokenNotificationUTLServiceCallbacks : IMfDServiceCallbacks, ILoggable
    {
        private readonly IFittingEngineEventBroker callbacks;
        private readonly IMediumConnectionStorage mediumConnectionStorage;

        [ImportingConstructor]
        public SpokenNotificationUTLServiceCallbacks(
            IFittingEngineEventBroker callbacks,
            IMediumConnectionStorage mediumConnectionStorage,
            [Instance(IsOptional = true)]
            ILogging logging = null)
        {
            this.callbacks = callbacks;
            this.mediumConnectionStorage = mediumConnectionStorage;
            Logging = logging;
        }

        public ILogging Logging { get; }

        public void ActivationStateChanged(string sessionId, string port, ActivationState activationState)
        {
            Logging?.Info(
                $"ActivationStateChanged(sessionId: {sessionId}, port: {port}, activationState: {activationState}");
        }

        public void CommunicationError(
            string sessionId,
            string port,
            string errorId,
            string infoMessage,
            bool recoverable)
        {
            // The failure is forwarded only when the port maps to a known side; the error is
            // logged whether or not a side was found.
            if (TryGetStrictSideFromPort(sessionId, port, out StrictSide? side))
            {
                callbacks.SpokenNotificationOperationFailed(sessionId, side.Value);
            }

            Logging?.Error(
                $"Communication error from MfDService: sessionId: {sessionId}, port: {port}, errorId: {errorId}, infoMessage: {infoMessage}, recoverable: {recoverable}");
        }

        public void EventReceived(string sessionId, string port, MfdServiceEvent notification)
        {
        }

        /// <summary>
        /// The session id from the callback is used as the medium connection key. The method
        /// returns false with a null side when there is no connection or no side's communication
        /// port matches. The first matching side in StrictSides order wins.
        /// </summary>
        private bool TryGetStrictSideFromPort(string mediumConnectionId, string port, out StrictSide? side)
        {
            side = default;
            MediumConnectionSession conn = mediumConnectionStorage.GetMediumConnectionForRead(mediumConnectionId);
            if (conn == null)
            {
                return false;
            }

            foreach (StrictSide strictSide in conn.ConnectionState.StrictSides())
            {
                var state = conn.ConnectionState.Value(strictSide);
                if (state.CommunicationPort.Equals(port))
                {
                    side = strictSide;
                    return true;
                }
            }

            return false;
        }
    }
}
