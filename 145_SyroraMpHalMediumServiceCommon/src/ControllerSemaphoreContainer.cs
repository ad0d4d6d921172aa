/*
 * Keeps one ControllerSemaphore per connection id and routes medium-level and port-level lock
 * requests to it. GetOrCreateAndWaitMediumAsync is the only method that creates an entry. The
 * required-lookup methods throw MediumException for an unknown id, and the IfExists, close and
 * remove variants return false or do nothing. RemoveAndRelease takes an entry out of the
 * dictionary before waking and disposing its semaphore.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MediumService.Common;

public sealed class ControllerSemaphoreContainer : IDisposable
{
    private readonly ILogger<MediumService> logger;
    /// <summary>
    /// Lazy wrapping matters because ConcurrentDictionary.GetOrAdd may run its factory more than
    /// once under contention, while only the stored Lazy is ever evaluated. As a result, only one
    /// ControllerSemaphore is built per id.
    /// </summary>
    private readonly ConcurrentDictionary<string, Lazy<ControllerSemaphore>> mediumLocks = new();
    private bool disposed;

    public ControllerSemaphoreContainer(ILogger<MediumService> logger = null)
    {
        this.logger = logger;
    }

    /// <summary>
    /// newMediumControllerCreated is true only for the call whose Lazy was stored. A call that
    /// finds an existing entry gets false, even if it was the first to read Value. The result is
    /// false when the controller has been blocked by ReleaseAll.
    /// </summary>
    public async Task<(bool result, bool newMediumControllerCreated)> GetOrCreateAndWaitMediumAsync(string connectionId)
    {
        var newMediumLockCreated = false;
        var mediumLock = mediumLocks.GetOrAdd(connectionId, _ => new Lazy<ControllerSemaphore>(() =>
        {
            newMediumLockCreated = true;
            return new ControllerSemaphore(logger);
        }));
        var result = await mediumLock.Value.WaitAsync()
            .ConfigureAwait(false);
        return (result, newMediumLockCreated);
    }

    public Task<bool> WaitMediumAsync(string connectionId)
    {
        var controller = GetControllerSemaphore(connectionId);
        return controller.WaitAsync();
    }

    public Task<bool> WaitMediumIfExistsAsync(string connectionId)
    {
        var controller = GetControllerSemaphore(connectionId, false);
        return controller != null ? controller.WaitAsync() : Task.FromResult(false);
    }

    public Task<bool> CloseAndWaitMediumAsync(string connectionId)
    {
        var controller = GetControllerSemaphore(connectionId, false);
        return controller != null ? controller.CloseAndWaitAsync() : Task.FromResult(false);
    }

    public void Release(string connectionId)
    {
        var controller = GetControllerSemaphore(connectionId);
        controller.Release();
    }

    public Task<bool> GetOrCreateAndWaitPortAsync(string connectionId, string port)
    {
        var controller = GetControllerSemaphore(connectionId);
        return controller.GetOrCreatePortAndWaitAsync(port);
    }

    public Task<bool> WaitPortAsync(string connectionId, string port)
    {
        var controller = GetControllerSemaphore(connectionId);
        return controller.WaitAsync(port);
    }

    public Task<bool> CloseAndWaitPortAsync(string connectionId, string port)
    {
        var controller = GetControllerSemaphore(connectionId);
        return controller.CloseAndWaitAsync(port);
    }

    public Task<bool> WaitPortIfExistsAsync(string connectionId, string port)
    {
        var controller = GetControllerSemaphore(connectionId, false);
        return controller?.WaitIfExistsAsync(port) ?? Task.FromResult(false);
    }

    public void Release(string connectionId, string port)
    {
        var controller = GetControllerSemaphore(connectionId);
        controller.Release(port);
    }

    /// <summary>
    /// Removing first means later lookups for this id throw or return false instead of reaching the
    /// disposed controller. ReleaseAll wakes any pending waiters before Dispose.
    /// </summary>
    public void RemoveAndRelease(string connectionId)
    {
        if (mediumLocks.TryRemove(connectionId, out var semaphore))
        {
            semaphore.Value.ReleaseAll();
            semaphore.Value.Dispose();
        }
    }

    public void RemoveAndReleaseAllPort(string connectionId, string port)
    {
        var controller = GetControllerSemaphore(connectionId, false);
        controller?.RemoveAndReleaseAllPort(port);
    }

    private ControllerSemaphore GetControllerSemaphore(string connectionId, bool required = true)
    {
        // The non-short-circuit & always runs TryGetValue. It throws only when the id is missing
        // and required is true, and otherwise returns null for a missing id.
        if (!mediumLocks.TryGetValue(connectionId, out var controller) & required)
        {
            throw new MediumException(ErrorId.OpenFailed,
                false,
                string.Format(CultureInfo.InvariantCulture,
                    "Medium is not open for connection: {0}",
                    connectionId));
        }

        return controller?.Value;
    }

    private void Dispose(bool disposing)
    {
        if (disposed)
        {
            return;
        }

        if (disposing)
        {
            // Disposes every controller but leaves the entries in the dictionary.
            foreach (var portSemaphore in mediumLocks.Values)
            {
                portSemaphore.Value.Dispose();
            }
        }

        disposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
