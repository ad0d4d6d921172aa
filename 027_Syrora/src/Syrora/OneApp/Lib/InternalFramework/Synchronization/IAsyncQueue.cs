namespace Syrora.OneApp.Lib.InternalFramework.Synchronization;

/// <summary>
/// A queue for executing tasks in order within the framework's execution context.
/// </summary>
public interface IAsyncQueue : IDisposable
{
    /// <summary>
    /// Executes an awaitable task within the framework's execution context, maintaining FIFO order.
    /// </summary>
    public Task ExecuteAsync(Func<Task> action);

    /// <summary>
    /// Executes an awaitable task within the framework's execution context, maintaining FIFO order,
    /// and returns the result.
    /// </summary>
    public Task<T> ExecuteAsync<T>(Func<Task<T>> function);

    /// <summary>
    /// Executes an awaitable task within the framework's execution context, and prevents further execution from queuing.
    /// </summary>
    public Task ExecuteAndTerminateAsync(Func<Task> action);
}
