using Syrora.OneApp.Lib.Diagnostics.Contracts;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Command.Infrastructure.ExecutionStrategy;

/// <summary>
/// Since we need full control of our commands,
/// We need to stop the HIs from executing any requests.
/// So instead of registering commands, we immediately want to inform the caller that the
/// Commands cannot be executed.
/// </summary>
internal sealed class BlockingExecutionStrategy(IAppLogger<BlockingExecutionStrategy> _logger) : ICommandExecutionStrategy
{
    /// <summary>
    /// Nothing is queued; every call returns Cancelled at once, and the command never runs.
    /// </summary>
    public Task<CommandResult> ExecuteAsync(HalCommandWrapper wrappedCommand)
    {
        _logger.LogOperationCancelled(commandName: wrappedCommand.CommandName);
        return Task.FromResult(CommandResult.Cancelled());
    }

    public Task<CommandResult<TResult>> ExecuteAsync<TResult>(HalCommandWrapper<TResult> wrappedCommand)
    {
        _logger.LogOperationCancelled(commandName: wrappedCommand.CommandName);
        return Task.FromResult(CommandResult<TResult>.Cancelled());
    }

    /// <summary>
    /// Nothing is held, so disposing is a no-op.
    /// </summary>
    public ValueTask DisposeAsync()
    {
        return ValueTask.CompletedTask;
    }
}
