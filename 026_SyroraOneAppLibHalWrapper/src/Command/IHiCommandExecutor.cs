/*
 * Declares the execution modes and the contract for running commands by type, with or without a
 * parameter, including commands that return a new session state.
 */
using System.Reactive;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Command;

/// <summary>
/// CommandExecutionStrategyFactory maps RemoteFitting to blocking and Wfu to sequential execution;
/// Default and any other value get the multi-channel strategy.
/// </summary>
public enum CommandExecutionMode
{
    Default,
    RemoteFitting,
    Wfu,
}

public interface IHiCommandExecutor
{
    Task SetExecutionModeAsync(CommandExecutionMode executionMode);
    Task<CommandResult<Unit>> ExecuteAsync<T>(CancellationToken token = default) where T : class, IHiCommand;
    Task<CommandResult<Unit>> ExecuteAsync<T, TParam>(TParam parameter, CancellationToken token = default) where T : class, IHiCommand<TParam>;
    Task<CommandResult<TResult>> ExecuteAsync<T, TParam, TResult>(TParam parameter, CancellationToken token = default) where T : class, IHiCommand<TParam, TResult>;
    Task<CommandResult<ISessionState>> ExecuteStateChangingCommand<T>(CancellationToken token = default) where T : class, IStateChangingCommand;
    Task<CommandResult<ISessionState>> ExecuteStateChangingCommand<T, TParam>(TParam parameter, CancellationToken token = default) where T : class, IStateChangingCommand<TParam>;
}
