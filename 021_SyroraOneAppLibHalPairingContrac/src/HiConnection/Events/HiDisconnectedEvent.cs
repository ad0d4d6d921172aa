/*
 * Event type that keeps only the session id and port of its base.
 */
namespace Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection.Events;

public sealed class HiDisconnectedEvent : HiConnectionEventBase
{
    public HiDisconnectedEvent(string sessionId, string port) : base(sessionId, port)
    {
    }
}
