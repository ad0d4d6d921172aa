namespace Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection.Events;

public sealed class HiNotBondedEvent : HiConnectionEventBase
{
    public HiNotBondedEvent(string sessionId, string port) : base(sessionId, port)
    {
    }
}
