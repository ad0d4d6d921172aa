/*
 * Coordinates exclusive access per hearing-instrument side using two semaphores supplied by the
 * caller. WaitAsync starts acquiring the requested sides concurrently, awaits them together and
 * remembers each acquisition task. Release then frees each side whose task is remembered and
 * clears it, so every WaitAsync has to be paired with a later Release. If waiting is cancelled,
 * sides already acquired are released before the cancellation is rethrown.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection;

internal sealed class ReconnectionCoordinator
{
    private readonly SemaphoreSlim _leftSemaphore;
    private readonly SemaphoreSlim _rightSemaphore;
    private readonly IAppLogger _appLogger;
    private Task? _left;
    private Task? _right;

    public ReconnectionCoordinator(
        SemaphoreSlim leftSemaphore,
        SemaphoreSlim rightSemaphore,
        IAppLogger appLogger)
    {
        _leftSemaphore = leftSemaphore;
        _rightSemaphore = rightSemaphore;
        _appLogger = appLogger;
    }

    public async Task WaitAsync(bool takeLeft, bool takeRight, CancellationToken token)
    {
        if (takeLeft)
        {
            // The task fields are overwritten per call and cleared by Release, so Release frees
            // only sides taken since the previous Release.
            _left = AcquireSemaphoreAsync(_leftSemaphore, Side.Left, token);
        }

        if (takeRight)
        {
            _right = AcquireSemaphoreAsync(_rightSemaphore, Side.Right, token);
        }

        try
        {
            // Awaits every task held in the fields, which can include a side taken by an earlier
            // WaitAsync that has not yet been released.
            await Task.WhenAll(ToList());
        }
        catch (OperationCanceledException)
        {
            // Only a side whose wait finished successfully holds a semaphore count, so only that
            // side is released here; a side whose wait was cancelled never took one.
            if (_left?.IsCompletedSuccessfully is true)
                ReleaseSemaphore(_leftSemaphore, Side.Left);

            if (_right?.IsCompletedSuccessfully is true)
                ReleaseSemaphore(_rightSemaphore, Side.Right);

            throw;
        }
    }

    public void Release()
    {
        if (_left is not null)
        {
            ReleaseSemaphore(_leftSemaphore, Side.Left);
            _left = null;
        }

        if (_right is not null)
        {
            ReleaseSemaphore(_rightSemaphore, Side.Right);
            _right = null;
        }
    }

    /// <summary>
    /// Collects the non-null side tasks for Task.WhenAll; when neither side is held the list is
    /// empty and WhenAll completes at once.
    /// </summary>
    private List<Task> ToList()
    {
        var list = new List<Task>();

        if (_left is not null)
        {
            list.Add(_left);
        }

        if (_right is not null)
        {
            list.Add(_right);
        }

        return list;
    }

    private async Task AcquireSemaphoreAsync(SemaphoreSlim semaphore, Side side, CancellationToken token)
    {
        // CurrentCount is logged before waiting; a value of zero means this call will wait until
        // another holder releases the semaphore.
        _appLogger.Debug("Going to acquire {side} semaphore, available space: {CurrentCount}", new object[] { side, semaphore.CurrentCount }, nameof(AcquireSemaphoreAsync));
        await semaphore.WaitAsync(token);
        _appLogger.Debug("Acquired {side}", new object[] { side }, nameof(AcquireSemaphoreAsync));
    }

    private void ReleaseSemaphore(SemaphoreSlim semaphore, Side side)
    {
        _appLogger.Debug("Going to release {side}", new object[] { side }, nameof(ReleaseSemaphore));
        semaphore.Release();
    }
}
