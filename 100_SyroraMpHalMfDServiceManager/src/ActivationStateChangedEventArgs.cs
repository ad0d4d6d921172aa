/*
 * Event data that carries the new activation state together with the session and port it belongs
 * to.
 */
namespace Syrora.MpHal.MfDServiceManager;

public class ActivationStateChangedEventArgs : ConnectionInfoEventArgs
{
    public ActivationStateChangedEventArgs(string sessionId, string port, ActivationState activationState)
        : base(sessionId, port)
    {
        this.ActivationState = activationState;
    }

    public ActivationState ActivationState { get; }
}
