/*
 * Holds three queues from the factory and routes each command by its priority, so immediate, high
 * and standard commands are fed to separate queues. Callers enqueue and then await the wrapper's
 * completion source.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.Command.Infrastructure.ExecutionStrategy;

internal sealed class MultiChannelExecutionStrategy : ICommandExecutionStrategy
{
    private readonly ICommandQueue _immediateCommandQueue;
    private readonly ICommandQueue _priorityCommandQueue;
    private readonly ICommandQueue _defaultCommandQueue;

    public MultiChannelExecutionStrategy(Func<ICommandQueue> commandQueueFactory)
    {
        _immediateCommandQueue = commandQueueFactory();
        _priorityCommandQueue = commandQueueFactory();
        _defaultCommandQueue = commandQueueFactory();
    }

    public async Task<CommandResult<TResult>> ExecuteAsync<TResult>(HalCommandWrapper<TResult> wrappedCommand)
    {
        await EnqueueCommandAsync(wrappedCommand);
        // Enqueue returns before the command runs; the result arrives once the queue sets
        // CommandCompletion to completed, failed or cancelled.
        return await wrappedCommand.CommandCompletion.Task;
    }

    public async ValueTask DisposeAsync()
    {
        // Disposing each queue completes commands still waiting in it as cancelled.
        await _defaultCommandQueue.DisposeAsync();
        await _priorityCommandQueue.DisposeAsync();
        await _immediateCommandQueue.DisposeAsync();
    }

    private Task EnqueueCommandAsync(HalCommandWrapper wrappedCommand)
    {
        // Standard, and any other value, goes to the default queue.
        return wrappedCommand.CommandPriority switch
        {
            CommandPriority.Immediate => _immediateCommandQueue.Enqueue(wrappedCommand),
            CommandPriority.High => _priorityCommandQueue.Enqueue(wrappedCommand),
            _ => _defaultCommandQueue.Enqueue(wrappedCommand),
        };
    }
}
