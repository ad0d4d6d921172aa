/*
 * Adapts a command, with or without a typed parameter, to the base wrapper's parameterless
 * ExecuteAsync by keeping the tracker, command, parameter and cancellation token given at
 * construction. The tracker's current state is read each time ExecuteAsync runs, not when the
 * wrapper is built, so a state set between construction and execution is what the command
 * receives.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Command.Infrastructure;

internal sealed class BasicCommandWrapper : HalCommandWrapper
{
    private readonly IHiCommand _command;
    private readonly CancellationToken _token;
    private readonly ISessionStateTracker _sessionStateTracker;

    public BasicCommandWrapper(ISessionStateTracker sessionStateTracker, IHiCommand command, CancellationToken token)
        : base(command)
    {
        _sessionStateTracker = sessionStateTracker;
        _command = command;
        _token = token;
    }

    public override Task ExecuteAsync() => _command.ExecuteAsync(_sessionStateTracker.CurrentState, _token);
}

internal sealed class BasicCommandWrapper<TParam> : HalCommandWrapper
{
    private readonly IHiCommand<TParam> _command;
    private readonly CancellationToken _token;
    private readonly ISessionStateTracker _sessionStateTracker;
    /// <summary>
    /// Held from construction and passed unchanged on every ExecuteAsync call.
    /// </summary>
    private readonly TParam _parameter;

    public BasicCommandWrapper(ISessionStateTracker sessionStateTracker, IHiCommand<TParam> command, TParam parameter, CancellationToken token)
        : base(command)
    {
        _sessionStateTracker = sessionStateTracker;
        _command = command;
        _parameter = parameter;
        _token = token;
    }

    public override Task ExecuteAsync() => _command.ExecuteAsync(_sessionStateTracker.CurrentState, _parameter, _token);
}
