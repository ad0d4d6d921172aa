/*
 * Runs a state-changing command against the current state and publishes the returned state to the
 * mutable tracker before reporting it as the result.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.State;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Command.Infrastructure;

internal sealed class StateChangingCommandWrapper<TParam>(
    IMutableSessionStateTracker mutableSessionStateTracker,
    IStateChangingCommand<TParam> command,
    TParam parameters,
    CancellationToken token) 
    : HalCommandWrapper<ISessionState>(command)
{
    public override async Task ExecuteAsync()
    {
        var newState = await command.ExecuteAsync(mutableSessionStateTracker.CurrentState, parameters, token); 
        // If ExecuteAsync throws, this line is skipped, so the tracker keeps its previous state
        // and Result stays unset.
        mutableSessionStateTracker.SetNewState(newState);
        Result = newState;
    }
}
