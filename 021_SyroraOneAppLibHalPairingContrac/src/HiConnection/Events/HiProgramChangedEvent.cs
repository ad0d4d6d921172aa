/*
 * Event carrying a program as a plain string, stored unchecked, alongside the base session id and
 * port.
 */
namespace Syrora.OneApp.Lib.Hal.Pairing.Contracts.HiConnection.Events;

public sealed class HiProgramChangedEvent : HiConnectionEventBase
{
    public string Program { get; }
    
    public HiProgramChangedEvent(string sessionId, string port, string program) : base(sessionId, port)
    {
        Program = program;
    }
}
