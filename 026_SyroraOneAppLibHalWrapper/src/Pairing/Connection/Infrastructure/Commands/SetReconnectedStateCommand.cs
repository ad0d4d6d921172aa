/*
 * Rebuilds the session state after a reconnect. It takes the connectable instruments named in the
 * parameters from the tracker's current state and works out a connection status for each. It then
 * applies a selection change and a connection-status change on top of the previous state. Sides
 * with no result fall back to the tracker's current instrument and status. Any failure while
 * probing an instrument, cancellation included, becomes a DisconnectedStatus for that instrument
 * instead of failing the command.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.State;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.Commands;

internal sealed class SetReconnectedStateCommand : ISetReconnectedStateCommand
{
    private readonly ISessionStateFactory _sessionStateFactory;

    private readonly ISessionStateTracker _sessionStateTracker;

    public SetReconnectedStateCommand(ISessionStateFactory sessionStateFactory, ISessionStateTracker sessionStateTracker)
    {
        _sessionStateFactory = sessionStateFactory;
        _sessionStateTracker = sessionStateTracker;
    }

    public CommandPriority Priority => CommandPriority.High;

    public async Task<ISessionState> ExecuteAsync(
        ISessionState previousSessionState,
        ReconnectedStateCommandParameters parameters,
        CancellationToken token)
    {
        // Candidates come from the tracker's current state, but each one's previous status is read
        // from previousSessionState.
        var instrumentsForConnection = _sessionStateTracker.CurrentState
            .GetConnectableInstruments(parameters.InstrumentsToConnect);

        var data = await instrumentsForConnection.ForEachParallelAsync(
            hearingInstrument =>
                GetHiConnectionStatusAsync(
                    hearingInstrument,
                    previousSessionState.GetStatusForHi(hearingInstrument),
                    token));

        return CreateNewSessionState(previousSessionState, data);
    }

    private ISessionState CreateNewSessionState(
        ISessionState previousSessionState,
        IReadOnlyList<(IHearingInstrument? hearingInstrument, ConnectionStatus connectionStatus)> data)
    {
        // FirstOrDefault on a tuple list returns a (null, null) tuple when no entry has that side,
        // which the ?? fallbacks to the tracker's current state rely on.
        var left = data.FirstOrDefault(x => x.hearingInstrument!.Side == Side.Left);
        var leftInstrument = left.hearingInstrument;
        var leftConnectionStatus = left.connectionStatus;
        var right = data.FirstOrDefault(x => x.hearingInstrument!.Side == Side.Right);
        var rightInstrument = right.hearingInstrument;
        var rightConnectionStatus = right.connectionStatus;
        var leftHi = leftInstrument ?? _sessionStateTracker.CurrentState.SelectedHearingInstruments.Left;
        var rightHi = rightInstrument ?? _sessionStateTracker.CurrentState.SelectedHearingInstruments.Right;
        var selectedInstruments = new InstrumentsGroup(leftHi, rightHi);

        // Calculate the new state to restore
        var stateToRestore = _sessionStateFactory.WithSelectionChange(
            previousSessionState,
            selectedInstruments,
            previousSessionState.PairingSessionId);
        // The connection-status change is applied to the state returned by the selection change,
        // so the returned state carries both the new selection and the new statuses.
        var leftConnectionStatusToRestore = leftConnectionStatus ?? _sessionStateTracker.CurrentState.LeftConnectionStatus;
        var rightConnectionStatusToRestore = rightConnectionStatus ?? _sessionStateTracker.CurrentState.RightConnectionStatus;

        return _sessionStateFactory.WithConnectionStatusChange(
            stateToRestore,
            leftConnectionStatusToRestore,
            rightConnectionStatusToRestore);
    }

    private Task<(IHearingInstrument, ConnectionStatus)> GetHiConnectionStatusAsync(
        IHearingInstrument hearingInstrument,
        ConnectionStatus previousConnectionStatus,
        CancellationToken token)
    {
        ConnectionStatus connectionStatus;
        try
        {
            // Cancellation is honoured only for an instrument that is not mid-update and was not
            // already connected. The resulting OperationCanceledException is caught below like any
            // other error.
            if (!hearingInstrument.IsInUpdateState() && !previousConnectionStatus.Is<ConnectedStatus>())
            {
                token.ThrowIfCancellationRequested();
            }

            connectionStatus = GetConnectionStatus(hearingInstrument);
        }
        catch (Exception ex)
        {
            // Example: a cancelled token for a previously disconnected instrument ends here with a
            // DisconnectedStatus carrying the cancellation message.
            connectionStatus = new DisconnectedStatus(ex.Message);
        }

        // The work is synchronous; the result is only wrapped in a completed task.
        return Task.FromResult((hearingInstrument, connectionStatus));
    }

    private static ConnectionStatus GetConnectionStatus(IHearingInstrument instrument)
    {
        // A null instrument skips both checks and counts as connected. Incomplete fitting takes
        // precedence over an unfinished firmware update.
        if (instrument is { })
        {
            if (instrument.IsIncompleteFittingSession())
            {
                return new IncompleteFitting();
            }

            if (instrument.IsInUpdateState())
            {
                return new FwUpdateUnfinished();
            }
        }

        return new ConnectedStatus();
    }
}
