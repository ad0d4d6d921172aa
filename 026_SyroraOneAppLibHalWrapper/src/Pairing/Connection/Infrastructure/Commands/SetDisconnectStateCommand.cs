/*
 * Builds a new session state in which the instrument on the given port is marked disconnected,
 * while the other side keeps its previous status. It copies both statuses from the previous state,
 * replaces the one whose selected instrument owns the port, and hands both to the session state
 * factory. No device call is made, so the result is returned as an already completed task.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.State;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.Commands;

internal sealed class SetDisconnectStateCommand : ISetDisconnectStateCommand
{
    private readonly ISessionStateFactory sessionStateFactory;

    private readonly IAppLogger<SetDisconnectStateCommand> logger;

    public SetDisconnectStateCommand(ISessionStateFactory sessionStateFactory,
        IAppLogger<SetDisconnectStateCommand> logger)
    {
        this.sessionStateFactory = sessionStateFactory;
        this.logger = logger;
    }

    public CommandPriority Priority => CommandPriority.Immediate;

    public Task<ISessionState> ExecuteAsync(ISessionState previousSessionState, string port,
        CancellationToken token)
    {
        // The tag stays empty when the port matches neither side. The log line then has a blank
        // side, and the new state carries both statuses unchanged.
        string sideTag = string.Empty;

        ConnectionStatus leftConnectionStatus = previousSessionState.LeftConnectionStatus;
        ConnectionStatus rightConnectionStatus = previousSessionState.RightConnectionStatus;

        // Equals with a null argument is false, so a missing left instrument simply falls through
        // to the right check. Left is tested first, so if both sides had the same port only the
        // left status would change.
        if (port.Equals(previousSessionState.SelectedHearingInstruments.Left?.Port))
        {
            leftConnectionStatus = new DisconnectedStatus();
            sideTag = "Left";
        }
        else if (port.Equals(previousSessionState.SelectedHearingInstruments.Right?.Port))
        {
            rightConnectionStatus = new DisconnectedStatus();
            sideTag = "Right";
        }

        logger.Information("HA-{sideConnectionStatusChanged} disconnected; sessionId: {previousSessionState_SessionId}; port: {port}", sideTag, previousSessionState.SessionId, port);

        // The previous state is passed to the factory as it is, and this method builds the result
        // from it without changing it in place.
        ISessionState newSessionState =
            this.sessionStateFactory.WithConnectionStatusChange(previousSessionState, leftConnectionStatus,
                rightConnectionStatus);

        return Task.FromResult(newSessionState);
    }
}
