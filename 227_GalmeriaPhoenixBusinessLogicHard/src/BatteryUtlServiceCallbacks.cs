/*
 * Receives notifications from the MfD service for battery operations and either logs them or
 * forwards them to the fitting engine event broker. Only a ChangedBatteryState event whose session
 * id maps to a known medium connection leads to a broker call. Activation changes and
 * communication errors are only written to the log, which may be absent.
 */
using Syrora.MpHal.MfDServiceManager;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Registered under this name so that BatteryUtlService's constructor receives this instance
    /// through its matching Instance attribute.
    /// </summary>
    [Export("BatteryUtlServiceCallbacks", typeof(IMfDServiceCallbacks), IsSingleton = true)]
    public sealed class BatteryUtlServiceCallbacks : IMfDServiceCallbacks, ILoggable
    {
        private readonly IFittingEngineEventBroker callbacks;
        private readonly IMediumConnectionStorage mediumConnectionStorage;
        public ILogging Logging { get; }

        [ImportingConstructor]
        public BatteryUtlServiceCallbacks(IFittingEngineEventBroker callbacks, IMediumConnectionStorage mediumConnectionStorage,
                                    [Instance(IsOptional = true)] ILogging logging = null)
        {
            Logging = logging;

            this.callbacks = callbacks;
            this.mediumConnectionStorage = mediumConnectionStorage;
        }
        
        /// <summary>
        ///     Implements <see cref="IMfDServiceCallbacks.ActivationStateChanged"/>
        /// </summary>
        public void ActivationStateChanged(string sessionId, string port, ActivationState activationState)
        {
            // Null-conditional because the logging import is optional.
            Logging?.Info($"{nameof(ActivationStateChanged)}(sessionId: {sessionId}, port: {port}, activationState: {activationState}");
        }

       /// <summary>
        ///     Implements <see cref="IMfDServiceCallbacks.CommunicationError"/>
        /// </summary>
        public void CommunicationError(string sessionId, string port, string errorId, string infoMessage, bool recoverable)
        {
            // Logging is only reported here; recoverable or not, nothing else is done with the
            // error.
            Logging?.Error($"Communication error from MfDService: sessionId: {sessionId}, port: {port}, errorId: {errorId}, infoMessage: {infoMessage}, recoverable: {recoverable}");
        }

        /// <summary>
        ///     Implements <see cref="IMfDServiceCallbacks.EventReceived"/>
        /// </summary>
        public void EventReceived(string sessionId, string port, MfdServiceEvent notification)
        {
            // The incoming sessionId is looked up as a medium connection id and translated to the
            // fitting session id; events with other names or with unknown ids are dropped
            // silently.
            if (notification.Name == BatteryUtlService.KnownEvents.ChangedBatteryState && mediumConnectionStorage.TryFindSessionIdForMediumConnectionId(sessionId, out var fittingSessionId))
            {
                callbacks.BatteryChargingStateRefreshSuggested(fittingSessionId);
            }
        }
    }
}
