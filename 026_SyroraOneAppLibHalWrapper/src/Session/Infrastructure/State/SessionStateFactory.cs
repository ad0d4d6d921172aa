/*
 * Builds each new session state. Every method returns a new instance built from the given values
 * and leaves the previous state untouched. This matters because the tracker only notifies when it
 * gets a new reference.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.State;

public sealed class SessionStateFactory : ISessionStateFactory
{
    /// <summary>
    /// Both ids are empty, with no selection and no statuses.
    /// </summary>
    public ISessionState CreateEmpty() => new SessionState(string.Empty, string.Empty);

    public ISessionState Initialize(string sessionId) =>
        new SessionState(sessionId, string.Empty);

    /// <summary>
    /// Keeps the session id but drops the pairing id, the selection and both statuses.
    /// </summary>
    public ISessionState ClearSession(ISessionState previousSessionState) =>
        new SessionState(previousSessionState.SessionId, string.Empty);

    /// <summary>
    /// Moves the selection, pairing id and statuses over to a new session id. OpenSessionCommand
    /// uses this when a pairing existed.
    /// </summary>
    public ISessionState InitializeWithSelection(ISessionState previousSessionState, string sessionId) =>
        new SessionState(
            sessionId,
            previousSessionState.PairingSessionId,
            previousSessionState.SelectedHearingInstruments,
            previousSessionState.LeftConnectionStatus,
            previousSessionState.RightConnectionStatus);

    /// <summary>
    /// Keeps the session id and both statuses; only the selection and the pairing id change.
    /// </summary>
    public ISessionState WithSelectionChange(
        ISessionState previousSessionState,
        InstrumentsGroup newSelection,
        string pairingSessionId) =>
        new SessionState(
            previousSessionState.SessionId,
            pairingSessionId,
            newSelection,
            previousSessionState.LeftConnectionStatus,
            previousSessionState.RightConnectionStatus);

    /// <summary>
    /// Each side is replaced only when its argument is given: omitting one argument keeps that
    /// side's old status.
    /// </summary>
    public ISessionState WithConnectionStatusChange(
        ISessionState previousSessionState,
        ConnectionStatus? newLeftConnectionStatus = null,
        ConnectionStatus? newRightConnectionStatus = null) =>
        new SessionState(
            previousSessionState.SessionId,
            previousSessionState.PairingSessionId,
            previousSessionState.SelectedHearingInstruments,
            newLeftConnectionStatus ?? previousSessionState.LeftConnectionStatus,
            newRightConnectionStatus ?? previousSessionState.RightConnectionStatus);
}
