using System.Collections.Concurrent ;

namespace Syrora.OneApp.Lib.InternalFramework.Synchronization;
/// <summary>
/// As the <see cref="SemaphoreSlim"/> doesn't guarantee order while awaiting the semaphore this class does manual queueing to achieve that goal.
/// </summary>
internal sealed class AsyncQueue : INavigationQueue, IAsyncQueue, IDisposable
{
    /// <summary>
    /// The count of 1 means at most one job runs at a time.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new(1, 1);
    private readonly ConcurrentQueue<TaskCompletionSource<bool>> _queue = new();
    private bool _disabled;

    public void Dispose() => _semaphore.Dispose();

    public async Task ExecuteAsync(Func<Task> action)
    {
        await WaitAsync();

        // Once the queue is terminated, the job is skipped and the call completes normally.
        if (_disabled)
        {
            _semaphore.Release();
            return;
        }
        try
        {
            await action();
        }
        finally
        {
            _semaphore.Release();
        }
    }

    public async Task<T?> ExecuteAsync<T>(Func<Task<T>> function)
    {
        await WaitAsync();

        if(_disabled)
        {
            // A generic job skipped after termination yields default(T), which cannot be told
            // apart from a job that returned default.
            _semaphore.Release();
            return default; // No more jobs are being executed
        }

        try
        {
            return await function();
        }
        finally
        {
            _semaphore.Release();
        }
    }

    public async Task ExecuteAndTerminateAsync(Func<Task> action)
    {
        await WaitAsync();

        if (_disabled)
        {
            // The last awaiting job should not enter, should only the first.
            _semaphore.Release();
            return;
        }

        try
        {
            // This flag is set before the action runs, so every caller already waiting behind this
            // one is skipped when its turn comes.
            _disabled = true; // All awaiting and all execution requests should fail from now.
            await action();
        }
        finally
        {
            _semaphore.Release();
        }
    }

    /// <summary>
    /// The semaphore may be granted in any order. Whoever gets it goes on only if its own entry is the
    /// oldest queued one, otherwise it gives the semaphore back and waits again, so callers go on in
    /// the order they enqueued.
    /// </summary>
    private async Task WaitAsync()
    {
        var tcs = new TaskCompletionSource<bool>();
        _queue.Enqueue(tcs);

        while (true)
        {
            await _semaphore.WaitAsync();

            if (_queue.TryPeek(out var headTcs) && headTcs == tcs)
            {
                _queue.TryDequeue(out _);
                tcs.SetResult(true);
                return;
            }

            _semaphore.Release();
            await Task.Yield();
        }
    }
}
