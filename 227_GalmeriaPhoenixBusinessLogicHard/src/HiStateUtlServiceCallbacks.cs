/*
 * Handles MfD service callbacks exported under the name HiStateCallbacks, and holds the hi_state
 * name constants. Only CommunicationError acts. It treats the session id as a medium connection id
 * and finds the strict side of that connection that uses the reporting port. It then raises
 * HiStateUtlOperationFailed on the fitting engine event broker. The constants class builds
 * operation paths from the service and protocol names.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using Syrora.MpHal.MfDServiceManager;

    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic.EventBroker;
    using Galmeria.Phoenix.BusinessLogic.SessionStorage;
    using Galmeria.Phoenix.Composition;

    [Export("HiStateCallbacks", typeof(IMfDServiceCallbacks), IsSingleton = true)]
    public class HiStateUtlServiceCallbacks : IMfDServiceCallbacks, ILoggable
    {
        private readonly IFittingEngineEventBroker fittingEngineEventBroker;
        private readonly IMediumConnectionStorage mediumConnectionStorage;

        [ImportingConstructor]
        public HiStateUtlServiceCallbacks(
            IFittingEngineEventBroker fittingEngineEventBroker,
            IMediumConnectionStorage mediumConnectionStorage,
            [Instance(IsOptional = true)] ILogging logging = null)
        {
            this.fittingEngineEventBroker = fittingEngineEventBroker;
            this.mediumConnectionStorage = mediumConnectionStorage;
            this.Logging = logging;
        }

        public ILogging Logging { get; }

        public void ActivationStateChanged(
            string sessionId,
            string port,
            ActivationState activationState)
        {
        }

        public void CommunicationError(
            string sessionId,
            string port,
            string errorId,
            string infoMessage,
            bool recoverable)
        {
            // If the connection is not stored, or no side uses the port, the error is dropped
            // without logging or raising anything.
            if (this.TryGetStrictSideFromPort(sessionId, port, out var side))
            {
                // side is non-null here because TryGetStrictSideFromPort returns true only after
                // assigning it.
                this.fittingEngineEventBroker.HiStateUtlOperationFailed(sessionId, side!.Value, infoMessage);
            }
        }

        public void EventReceived(
            string sessionId,
            string port,
            MfdServiceEvent notification)
        {
        }

        /// <summary>
        /// Walks the connection's strict sides in the order StrictSides yields them. The first side
        /// whose communication port equals the given port wins, so if two sides share a port only
        /// the first is reported.
        /// </summary>
        private bool TryGetStrictSideFromPort(string mediumConnectionId, string port, out StrictSide? side)
        {
            side = null;
            MediumConnectionSession mediumConnection = this.mediumConnectionStorage.GetMediumConnectionForRead(mediumConnectionId);

            if (mediumConnection == null)
            {
                return false;
            }

            foreach (StrictSide strictSide in SideableExtensions.StrictSides(mediumConnection.ConnectionState))
            {
                if (SideableExtensions.Value(mediumConnection.ConnectionState, strictSide).CommunicationPort.Equals(port))
                {
                    side = strictSide;
                    return true;
                }
            }

            return false;
        }
    }

    public static class HiStateUtlServiceConstants
    {
        public static readonly string HiStateService = "hi_state";
        public static readonly string SetDemoPeriodProtocol = "set_demo_period";
        public static readonly string GetDemoPeriodProtocol = "get_demo_period";
        /// <summary>
        /// Static fields are initialised in textual order, so HiStateService and
        /// SetDemoPeriodProtocol are already set and this yields hi_state.set_demo_period. Moving
        /// this line above them would interpolate nulls as empty text and give ".set_demo_period".
        /// </summary>
        public static readonly string SetDemoPeriodOperation = $"{HiStateService}.{SetDemoPeriodProtocol}";
        public static readonly string GetDemoPeriodOperation = $"{HiStateService}.{GetDemoPeriodProtocol}";
        public static readonly string Counter = "counter";
        public static readonly System.Version MinSupportedGeneration = new(5, 4);
    }
}
