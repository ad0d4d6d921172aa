/*
 * Abstract base for each event type here, holding a session id and port set once through the
 * derived constructor.
 */
namespace Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection.Events;

public abstract class HiConnectionEventBase
{
    public string SessionId { get; }
    public string Port { get; }

    protected HiConnectionEventBase(string sessionId, string port)
    {
        Port = port;
        SessionId = sessionId;
    }
}
