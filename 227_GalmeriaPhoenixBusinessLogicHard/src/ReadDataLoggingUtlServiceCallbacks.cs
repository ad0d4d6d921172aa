/*
 * Supplies the callbacks object that ReadDataLoggingCounters passes when it activates the
 * ReadDataLogging feature. Each handler has an empty body, so activation changes, communication
 * errors and device events are all ignored.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using Syrora.MpHal.MfDServiceManager;

    internal class ReadDataLoggingUtlServiceCallbacks : IMfDServiceCallbacks
    {
        public ReadDataLoggingUtlServiceCallbacks()
        {
        }

        public void ActivationStateChanged(string sessionId, string port, ActivationState activationState)
        {
        }

        public void CommunicationError(string sessionId, string port, string errorId, string infoMessage, bool recoverable)
        {
        }

        public void EventReceived(string sessionId, string port, MfdServiceEvent notification)
        {
        }
    }
}
