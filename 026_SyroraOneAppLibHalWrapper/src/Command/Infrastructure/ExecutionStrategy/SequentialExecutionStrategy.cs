namespace Syrora.OneApp.Lib.Hal.Wrapper.Command.Infrastructure.ExecutionStrategy;

/// <summary>
/// Executing commands sequentially is needed when working with the WFU,
/// since it takes a long time for the WFU to change the state of a Pairing.
/// That is especially the case when a time-consuming downgrade is in progress.
/// </summary>
internal sealed class SequentialExecutionStrategy(Func<ICommandQueue> commandQueueFactory) : ICommandExecutionStrategy
{
    /// <summary>
    /// A single queue; commands run in order unless consecutive ones allow bundling.
    /// </summary>
    private readonly ICommandQueue _commandQueue = commandQueueFactory();

    public async Task<CommandResult<TResult>> ExecuteAsync<TResult>(HalCommandWrapper<TResult> wrappedCommand)
    {
       await _commandQueue.Enqueue(wrappedCommand);
       return await wrappedCommand.CommandCompletion.Task;
    }

    public ValueTask DisposeAsync()
    {
        return _commandQueue.DisposeAsync();
    }
}
