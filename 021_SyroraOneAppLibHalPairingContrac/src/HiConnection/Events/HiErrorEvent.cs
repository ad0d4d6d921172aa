/*
 * Event type with only session id and port; no error details are held.
 */
namespace Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection.Events;

public sealed class HiErrorEvent : HiConnectionEventBase
{
    public HiErrorEvent(string sessionId, string port) : base(sessionId, port)
    {
    }
}
