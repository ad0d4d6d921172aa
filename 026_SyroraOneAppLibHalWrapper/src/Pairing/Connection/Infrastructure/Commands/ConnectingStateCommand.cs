/*
 * Marks selected hearing instruments as connecting without calling the connection manager. A side
 * changes only if an instrument is selected there, its current status is neither connected nor an
 * incomplete update, and its port appears in the known ports. In that case its status becomes a
 * ConnectingStatus carrying the requested progress. Any other side keeps its previous status. The
 * resulting statuses are logged and applied through the session state factory.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.State;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.Commands;

/// <summary>
/// Progress defaults to NotStarted when a caller passes only the ports.
/// </summary>
public sealed record ConnectingStateCommandParameters(
    string[] KnownPorts,
    ConnectingProgress Progress = ConnectingProgress.NotStarted
);

internal sealed class ConnectingStateCommand :
    IConnectingStateCommand
{
    private readonly ISessionStateFactory _sessionStateFactory;
    private readonly IAppLogger<ConnectingStateCommand> _logger;

    public ConnectingStateCommand(
        ISessionStateFactory sessionStateFactory,
        IAppLogger<ConnectingStateCommand> logger)
    {
        _sessionStateFactory = sessionStateFactory;
        _logger = logger;
    }

    public CommandPriority Priority => CommandPriority.Immediate;

    public Task<ISessionState> ExecuteAsync(
        ISessionState previousSessionState,
        ConnectingStateCommandParameters parameters,
        CancellationToken token)
    {
        var knownPorts = parameters.KnownPorts;
        var progress = parameters.Progress;

        var leftConnectionStatus = previousSessionState.LeftConnectionStatus;
        var rightConnectionStatus = previousSessionState.RightConnectionStatus;

        // Example: with KnownPorts {"P1"}, a left port "P1" whose status is disconnected, and a
        // right port "P2", only the left side becomes ConnectingStatus(progress).
        if (previousSessionState.SelectedHearingInstruments.Left is not null
            && !previousSessionState.LeftConnectionStatus.IsConnectedOrIncompleteUpdate()
            && SideIsInPorts(knownPorts, previousSessionState.SelectedHearingInstruments.Left.Port))
        {
            leftConnectionStatus = new ConnectingStatus(progress);
        }

        if (previousSessionState.SelectedHearingInstruments.Right is not null
            && !previousSessionState.RightConnectionStatus.IsConnectedOrIncompleteUpdate()
            && SideIsInPorts(knownPorts, previousSessionState.SelectedHearingInstruments.Right.Port))
        {
            rightConnectionStatus = new ConnectingStatus(progress);
        }

        _logger.Information(
            "HA state Left: {leftConnectionStatus} Right:{rightConnectionStatus}; sessionId: {SessionId}",
            leftConnectionStatus, rightConnectionStatus, previousSessionState.SessionId);

        var newSessionState =
            _sessionStateFactory.WithConnectionStatusChange(previousSessionState, leftConnectionStatus, rightConnectionStatus);

        // All the work is synchronous, so the result is wrapped in an already completed task.
        return Task.FromResult(newSessionState);
    }

    /// <summary>
    /// A null port list yields false; a null side port matches only if the list itself contains
    /// null.
    /// </summary>
    private bool SideIsInPorts(string[]? ports, string? sidePort) => ports is not null && ports.Contains(sidePort);
}
