/*
 * Read-only view of a session: session and pairing ids, the selected instrument group, and
 * separate left and right connection status.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState
{
    public interface ISessionState
    {
        string SessionId { get; }
        string PairingSessionId { get; }
        InstrumentsGroup SelectedHearingInstruments { get; }
        ConnectionStatus LeftConnectionStatus { get; }
        ConnectionStatus RightConnectionStatus { get; }
    }
}
