/*
 * Callbacks for MfD service activity on a session port: activation state changes, communication
 * errors marked recoverable or not, and received events.
 */
using Syrora.MpHal.MfDServiceManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    public interface IMfDServiceCallbacks
    {
        void ActivationStateChanged(string sessionId, string port, ActivationState activationState);
        void CommunicationError(string sessionId, string port, string errorId, string infoMessage, bool recoverable);
        void EventReceived(string sessionId, string port, MfdServiceEvent notification);
    }
}
