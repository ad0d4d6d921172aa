/*
 * Runs a wrapped HAL command and returns its typed CommandResult. A factory creates one strategy
 * per CommandExecutionMode, and each strategy must be disposed asynchronously.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.Command.Infrastructure.ExecutionStrategy;

/// <summary>
/// Command execution contract.
/// </summary>
internal interface ICommandExecutionStrategy : IAsyncDisposable
{
    Task<CommandResult<TResult>> ExecuteAsync<TResult>(HalCommandWrapper<TResult> wrappedCommand);
}

internal interface ICommandExecutionStrategyFactory
{
    ICommandExecutionStrategy CreateExecutionStrategy(CommandExecutionMode commandExecutionMode);
}
