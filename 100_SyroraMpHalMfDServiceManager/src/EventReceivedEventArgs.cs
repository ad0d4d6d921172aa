/*
 * Event data that wraps a received service event together with the session and port it arrived on.
 */
namespace Syrora.MpHal.MfDServiceManager;

public class EventReceivedEventArgs : ConnectionInfoEventArgs
{
    public EventReceivedEventArgs(string sessionId, string port, MfdServiceEvent notification)
        : base(sessionId, port)
    {
        this.Notification = notification;
    }

    public MfdServiceEvent Notification { get; }
}
