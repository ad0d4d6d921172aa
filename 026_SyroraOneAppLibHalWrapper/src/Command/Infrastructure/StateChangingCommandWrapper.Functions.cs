/*
 * Runs a command that returns a new session state and writes that state back into the mutable
 * tracker, so commands executed after it read the updated state.
 */
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.State;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Command.Infrastructure;

internal sealed class StateChangingCommandWrapper : HalCommandWrapper
{
    private readonly IStateChangingCommand _command;
    private readonly CancellationToken _token;
    private readonly IMutableSessionStateTracker _sessionStateTracker;

    public StateChangingCommandWrapper(IMutableSessionStateTracker sessionStateTracker, IStateChangingCommand command, CancellationToken token)
        : base(command)
    {
        _sessionStateTracker = sessionStateTracker;
        _command = command;
        _token = token;
    }

    public override async Task ExecuteAsync()
    {
        var newState = await _command.ExecuteAsync(_sessionStateTracker.CurrentState, _token);
        // Reached only if the awaited command completes, so a faulted or cancelled command leaves
        // the tracker's state unchanged.
        _sessionStateTracker.SetNewState(newState);
    }
}
