/*
 * Builds session states. CreateEmpty and Initialize start without a previous state, while each
 * other method takes the previous state and returns the state after one change.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.State;

public interface ISessionStateFactory
{
    ISessionState CreateEmpty();
    ISessionState Initialize(string sessionId);
    ISessionState ClearSession(ISessionState previousSessionState);
    ISessionState InitializeWithSelection(ISessionState previousSessionState, string sessionId);
    ISessionState WithSelectionChange(ISessionState previousSessionState, InstrumentsGroup newSelection, string pairingSessionId);

    /// <summary>
    /// Both statuses default to null, so a caller can pass just one side by name.
    /// </summary>
    ISessionState WithConnectionStatusChange(ISessionState previousSessionState,
        ConnectionStatus? newLeftConnectionStatus = null,
        ConnectionStatus? newRightConnectionStatus = null);
}
