/*
 * Adapts a typed command to the queue's wrapper, reading the session state at execution time and
 * storing the return value for SetCompleted to report.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.State;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Command.Infrastructure;

internal sealed class BasicCommandWrapper<TParam, TResult>(
    ISessionStateTracker sessionStateTracker,
    IHiCommand<TParam, TResult> command,
    TParam parameters,
    CancellationToken token) 
    : HalCommandWrapper<TResult>(command)
{
    public override async Task ExecuteAsync()
    {
        Result = await command.ExecuteAsync(sessionStateTracker.CurrentState, parameters, token);
    }
}
