/*
 * Event carrying a free-text info message with session id and port, but no error id or recoverable
 * flag.
 */
namespace Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection.Events;

public sealed class HiMissingReleasePackageEvent : HiConnectionEventBase
{
    public string InfoMessage { get; }

    public HiMissingReleasePackageEvent(string sessionId, string port, string infoMessage) : base(sessionId, port)
    {
        InfoMessage = infoMessage;
    }
}
