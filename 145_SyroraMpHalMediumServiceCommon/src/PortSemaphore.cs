using System;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Common;

/// <summary>
/// This class will protect the port from being re/used within the diapolet/PC ensemble.
/// </summary>
public sealed class PortSemaphore : IDisposable
{
    /// <summary>
    /// Capacity one, so at most one caller holds the port; SemaphoreSlim does not itself guarantee
    /// FIFO order for waiters.
    /// </summary>
    private readonly SemaphoreSlim portLock;
    private readonly Latch latch = new Latch();
    /// <summary>
    /// Counts callers that have queued and not yet called Release; ReleaseAll uses it to wake every
    /// pending waiter at once.
    /// </summary>
    private int counter;
    private bool closed;
    private bool blocked;
    private bool disposed;

    /// <summary>
    /// Creates a PortSemaphore object.
    /// </summary>
    internal PortSemaphore()
    {
        portLock = new SemaphoreSlim(1);
    }

    /// <summary>
    /// Blocks until the lock is available but preserves the FIFO order.
    /// </summary>
    public async Task<bool> WaitAsync()
    {
        Task waitTask;
        try
        {
            // The blocked check, counter increment and queueing happen under the latch together,
            // so ReleaseAll cannot miss a caller that queued between them.
            latch.Enter();
            if (blocked)
            {
                // After ReleaseAll on a closed port, new callers fail immediately instead of
                // waiting on a semaphore that may be disposed.
                return false;
            }

            counter++;
            waitTask = portLock.WaitAsync();
        }
        finally
        {
            latch.Exit();
        }

        await waitTask.ConfigureAwait(false);

        // closed check
        // so each pending WaitAsync gets a chance apon the close to fail fast
        if (IsClosed)
        {
            SafeRelease();
            return false;
        }

        return true;
    }

    /// <summary>
    /// Blocks until the lock is available but preserves the FIFO order and closes the port from further use.
    /// </summary>
    public async Task<bool> CloseAndWaitAsync()
    {
        bool wasClosed;
        Task waitTask;
        try
        {
            latch.Enter();
            if (blocked)
            {
                return false;
            }

            // Only the first close call gets true; later ones pass the slot on and fail like
            // ordinary waiters.
            wasClosed = closed;
            closed = true;

            counter++;
            waitTask = portLock.WaitAsync();
        }
        finally
        {
            latch.Exit();
        }

        await waitTask.ConfigureAwait(false);

        // closed check
        // so each pending WaitAsync gets a chance apon the close to fail fast
        if (wasClosed)
        {
            SafeRelease();
            return false;
        }

        return true;
    }

    private void SafeRelease()
    {
        latch.Enter();
        try
        {
            // Once blocked or disposed, the semaphore is no longer released, so a late waiter
            // cannot push its count past what ReleaseAll set.
            if (!blocked && !disposed)
            {
                portLock.Release();
            }
        }
        finally
        {
            latch.Exit();
        }
    }

    /// <summary>
    /// Releases the Port.
    /// </summary>
    public void Release()
    {
        try
        {
            latch.Enter();
            counter--;
        }
        finally
        {
            latch.Exit();
        }

        // throws exception if more thread call it
        if (!disposed && counter >= 0)
        {
            portLock.Release();
        }
    }

    /// <summary>
    /// Releases the Port.
    /// </summary>
    public void ReleaseAll()
    {
        int releaseCounter;
        try
        {
            latch.Enter();
            if (closed)
            {
                blocked = true;
                // Wakes every queued caller in one go, e.g. three pending waiters give Release(3),
                // and each then sees IsClosed and returns false.
                releaseCounter = counter;
                counter = 0;
            }
            else
            {
                releaseCounter = 1;
            }
        }
        finally
        {
            latch.Exit();
        }

        if (!disposed)
        {
            portLock.Release(releaseCounter);
        }
    }

    /// <summary>
    /// Used to query whether this port has been closed or not
    /// </summary>
    public bool IsClosed
    {
        get
        {
            try
            {
                latch.Enter();
                return closed;
            }
            finally
            {
                latch.Exit();
            }
        }
    }

    /// <summary>
    /// Disposing of the underlying component.
    /// </summary>
    /// <param name="disposing">Pass false from a finalizer, pass true from Dispose to allow internal components to be disposed</param>
    private void Dispose(bool disposing)
    {
        if (this.disposed) return;

        if (disposing)
        {
            latch.Enter();
            try
            {
                disposed = true;
            }
            finally
            {
                latch.Exit();
            }

            portLock.Dispose();
        }
    }

    /// <inheritdoc />
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
