/*
 * An immutable snapshot of a session: its id, its pairing session id, the selected instrument
 * group and the connection status of each side.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.State;

internal sealed class SessionState : ISessionState
{
    internal SessionState(
        string sessionId,
        string pairingSessionId,
        InstrumentsGroup? selectedInstrumentsGroup = null,
        ConnectionStatus? leftConnectionStatus = null,
        ConnectionStatus? rightConnectionStatus = null)
    {
        SessionId = sessionId;
        PairingSessionId = pairingSessionId;
        // A missing selection becomes a group with both sides null, so SelectedHearingInstruments
        // is never null.
        SelectedHearingInstruments = selectedInstrumentsGroup ?? new InstrumentsGroup(null, null);
        // Null statuses stay null; the tracker logs them as unavailable.
        LeftConnectionStatus = leftConnectionStatus;
        RightConnectionStatus = rightConnectionStatus;
    }

    public InstrumentsGroup SelectedHearingInstruments { get; }
    public string SessionId { get; }
    public string PairingSessionId { get; }
    public ConnectionStatus? LeftConnectionStatus { get; }
    public ConnectionStatus? RightConnectionStatus { get; }
}
