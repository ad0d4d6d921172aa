namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Allows to process cancellable actions either synchronously or asynchronously
/// </summary>
public interface ICancellableActionProcessor : IDisposable
{
    /// <summary>
    /// Processes given cancellable action.
    /// </summary>
    /// <param name="action">Action to be processed.</param>
    void Process(CancellableAction action);

    /// <summary>
    /// Occurs when action was processed (either executed or cancelled)
    /// </summary>
    event EventHandler<EventArgs> ActionProcessed;
}

/// <summary>
/// Allows to create cancellable action processor that works either sync or async,
/// </summary>
public interface ICancellableActionProcessorFactory
{
    /// <summary>
    /// true yields a processor that runs each action on the calling thread; false yields one that
    /// processes actions asynchronously. Dispose the processor when done.
    /// </summary>
    ICancellableActionProcessor Create(bool isSynchronous);
}
