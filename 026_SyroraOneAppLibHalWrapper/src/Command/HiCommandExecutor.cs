/*
 * Turns a command type into a result. The factory resolves an instance, which is wrapped with the
 * session state tracker, parameter and token, and handed to the current execution strategy.
 * SetExecutionModeAsync swaps that strategy, disposing the old one before creating the new;
 * construction starts with the Default mode strategy. The lighter overloads forward Unit as the
 * missing parameter or result type. When the factory yields null, a failure result is returned
 * rather than an exception thrown.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Channels;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.Hal.Wrapper.Command.Infrastructure;
using Syrora.OneApp.Lib.Hal.Wrapper.Command.Infrastructure.ExecutionStrategy;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.State;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Command;

internal sealed class HiCommandExecutor : IHiCommandExecutor
{
    private readonly IMutableSessionStateTracker _mutableSessionStateTracker;
    private readonly IHiCommandFactory _commandFactory;
    private readonly IAppLogger<HiCommandExecutor> _logger;
    private readonly ICommandExecutionStrategyFactory _commandExecutionStrategyFactory;
    /// <summary>
    /// Not readonly because SetExecutionModeAsync replaces it; each ExecuteAsync call uses
    /// whichever strategy is held at the moment it runs.
    /// </summary>
    private ICommandExecutionStrategy _currentExecutionStrategy;
    
    public HiCommandExecutor(IMutableSessionStateTracker mutableSessionStateTracker, IHiCommandFactory commandFactory, IAppLogger<HiCommandExecutor> logger,
        ICommandExecutionStrategyFactory commandExecutionStrategyFactory)
    {
        _commandExecutionStrategyFactory = commandExecutionStrategyFactory;
        _mutableSessionStateTracker = mutableSessionStateTracker;
        _commandFactory = commandFactory;
        _logger = logger;
        
        _currentExecutionStrategy = _commandExecutionStrategyFactory.CreateExecutionStrategy(CommandExecutionMode.Default);
    }

    public async Task SetExecutionModeAsync(CommandExecutionMode executionMode)
    {
        _logger.LogOperationStarted();
        // The old strategy is disposed before its replacement is created; for queue-based
        // strategies this completes commands still waiting in their queues as cancelled.
        await _currentExecutionStrategy.DisposeAsync();
        _currentExecutionStrategy = _commandExecutionStrategyFactory.CreateExecutionStrategy(executionMode);
        _logger.LogOperationEnded();
    }

    /// <summary>
    /// An IHiCommand is an IHiCommand&lt;Unit, Unit&gt;, so Unit fills both the parameter and
    /// result slots of the three-type overload.
    /// </summary>
    public Task<CommandResult<Unit>> ExecuteAsync<T>(CancellationToken token = default) where T : class, IHiCommand
        => ExecuteAsync<T, Unit, Unit>(Unit.Default, token);

    /// <summary>
    /// The result type is fixed to Unit, so the returned result carries no payload.
    /// </summary>
    public Task<CommandResult<Unit>> ExecuteAsync<T, TParam>(TParam parameter, CancellationToken token = default) where T : class, IHiCommand<TParam>
        => ExecuteAsync<T, TParam, Unit>(parameter, token);

    public async Task<CommandResult<TResult>> ExecuteAsync<T, TParam, TResult>(TParam parameter, CancellationToken token = default) where T : class, IHiCommand<TParam, TResult>
    {
        var command = _commandFactory.CreateCommand<T, TParam, TResult>();

        // The factory returns null when the container resolves neither a protocol-keyed nor a
        // plain registration.
        if (command is not null)
        {
            var wrappedCommand = new BasicCommandWrapper<TParam, TResult>(_mutableSessionStateTracker, command, parameter, token);
            // The wrapper reads the tracker's current state only when the strategy runs it, which
            // may be after earlier queued commands have finished.
            return await _currentExecutionStrategy.ExecuteAsync(wrappedCommand);    
        }

        return GetCommandNotCreatedResult<TResult>();
    }

    public Task<CommandResult<ISessionState>> ExecuteStateChangingCommand<T>(CancellationToken token = default) where T : class, IStateChangingCommand
        => ExecuteStateChangingCommand<T, Unit>(Unit.Default, token);

    public async Task<CommandResult<ISessionState>> ExecuteStateChangingCommand<T, TParam>(TParam parameter, CancellationToken token = default)
        where T : class, IStateChangingCommand<TParam>
    {
        var command = _commandFactory.CreateStateChangingCommand<T, TParam>();

        if (command is not null)
        {
            // Uses the mutable tracker so the wrapper can publish the state returned by the
            // command as the new session state.
            var wrappedCommand = new StateChangingCommandWrapper<TParam>(_mutableSessionStateTracker, command, parameter, token);
            return await _currentExecutionStrategy.ExecuteAsync(wrappedCommand);    
        }

        return GetCommandNotCreatedResult<ISessionState>();
    }

    /// <summary>
    /// A missing command is logged and returned as a Failure, so it reaches callers the same way a
    /// failed command does.
    /// </summary>
    private CommandResult<TResult> GetCommandNotCreatedResult<TResult>()
    {
        var err = new InvalidOperationException("HiCommand was not registered or HIs are not connected");
        _logger.LogOperationFailed(err);
        return CommandResult<TResult>.Failure(err);
    }
}
