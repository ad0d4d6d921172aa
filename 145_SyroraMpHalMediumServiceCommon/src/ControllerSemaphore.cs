/*
 * Coordinates access to one medium and its ports with async locks. mediumLock is a single-slot
 * semaphore for exclusive use of the whole medium, and portLocks holds one PortSemaphore per port
 * name. Holding the medium means holding mediumLock and having waited on every port semaphore. A
 * new port is added only while the medium is held and all existing ports are quiesced. Every
 * change of portLocks and of the closed, blocked and disposed flags happens under
 * portLocksSyncToken, while the awaits happen outside it. ReleaseAll sets blocked for good. After
 * that, every public operation returns false or does nothing, and waiters woken by it see blocked
 * and back out.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MediumService.Common;

public sealed class ControllerSemaphore : IDisposable
{
    private readonly ILogger<MediumService> logger;

    private readonly SemaphoreSlim mediumLock = new(1);

    private readonly Dictionary<string, PortSemaphore> portLocks = new();
    private readonly object portLocksSyncToken = new();
    /// <summary>
    /// Set by CloseAndWaitAsync; once set, no new ports are added and plain medium waits give their
    /// locks back and report false.
    /// </summary>
    private bool closed;
    /// <summary>
    /// Set only by ReleaseAll and never cleared.
    /// </summary>
    private bool blocked;
    private bool disposed;

    public ControllerSemaphore(ILogger<MediumService> logger = null)
    {
        this.logger = logger;
    }

    public Task<bool> WaitAsync()
    {
        logger?.Debug(nameof(WaitAsync));
        return InternalWaitAsync(null,
            semaphore => semaphore.WaitAsync());
    }

    public Task<bool> CloseAndWaitAsync()
    {
        logger?.Debug(nameof(CloseAndWaitAsync));
        return InternalWaitAsync(() =>
            {
                // Only the first close sees closedBefore false and returns true, so wasClosed in
                // InternalWaitAsync ends up false for exactly that caller.
                var closedBefore = closed;
                closed = true;
                return !closedBefore;
            },
            semaphore => semaphore.CloseAndWaitAsync());
    }

    /// <summary>
    /// Acquires mediumLock and then runs portAction on every port semaphore. mediumAction is null
    /// for a plain wait and the close-flag toggle for a close. On a true result the caller holds
    /// the medium and every port and must call Release. On a false result anything taken has been
    /// given back, except when blocked is seen after the wait and the port actions are never run.
    /// </summary>
    private async Task<bool> InternalWaitAsync(Func<bool> mediumAction, Func<PortSemaphore, Task> portAction)
    {
        logger?.Debug(() => $"{nameof(InternalWaitAsync)} - {nameof(mediumLock)}.{nameof(mediumLock.WaitAsync)} - lock {nameof(portLocksSyncToken)}");
        bool? wasClosed;
        Task waitTask;
        lock (portLocksSyncToken)
        {
            if (blocked)
            {
                logger?.Debug(() => $"{nameof(InternalWaitAsync)} - {nameof(mediumLock)}.{nameof(mediumLock.WaitAsync)} - unlocking {nameof(portLocksSyncToken)}");
                return false;
            }

            // Three states: null for a plain wait, false when this call performed the close, and
            // true when the medium was already closed.
            wasClosed = !mediumAction?.Invoke();
            // The wait task is created under the sync lock but awaited outside it, so other
            // callers are not held on the monitor while this one queues.
            waitTask = mediumLock.WaitAsync();
        }

        logger?.Debug(() => $"{nameof(InternalWaitAsync)} - {nameof(mediumLock)}.{nameof(mediumLock.WaitAsync)} - {nameof(portLocksSyncToken)} unlocked");

        await waitTask.ConfigureAwait(false);

        var tasks = new List<Task>();
        logger?.Debug(() => $"{nameof(InternalWaitAsync)} - {nameof(mediumLock)}.{nameof(mediumLock.Release)} - {nameof(portAction)} - lock {nameof(portLocksSyncToken)}");
        lock (portLocksSyncToken)
        {
            // A waiter woken by ReleaseAll arrives here. It hands its slot on unless the semaphore
            // is already disposed, because releasing a disposed SemaphoreSlim throws.
            if (blocked)
            {
                if (!disposed)
                {
                    mediumLock.Release();
                }
                logger?.Debug(() =>$"{nameof(InternalWaitAsync)} - {nameof(mediumLock)}.{nameof(mediumLock.Release)} - {nameof(portAction)} - unlocking {nameof(portLocksSyncToken)}");
                return false;
            }
            foreach (var semaphore in portLocks.Values)
            {
                tasks.Add(portAction(semaphore));
            }
        }

        logger?.Debug(() => $"{nameof(InternalWaitAsync)} - {nameof(mediumLock)}.{nameof(mediumLock.Release)} - {nameof(portAction)} - {nameof(portLocksSyncToken)} unlocked");
        await Task.WhenAll(tasks).ConfigureAwait(false);
        if (wasClosed != null)
        {
            // A second close gives back everything it just acquired and reports false. Only the
            // first closer keeps the locks.
            if (wasClosed.Value)
            {
                lock (portLocksSyncToken)
                {
                    foreach (var portLock in portLocks.Values)
                    {
                        portLock.Release();
                    }

                    if (!disposed)
                    {
                        mediumLock.Release();
                    }
                }

                return false;
            }
        }
        else
        {
            logger?.Debug(() => $"{nameof(InternalWaitAsync)} - {nameof(mediumLock)}.{nameof(mediumLock.Release)} when not closed - lock {nameof(portLocksSyncToken)}");
            lock (portLocksSyncToken)
            {
                // A plain wait keeps the locks only if the medium is still open. After a close it
                // releases every port and the medium lock and returns false.
                if (!blocked && !closed)
                {
                    logger?.Debug(() => $"{nameof(InternalWaitAsync)} - {nameof(mediumLock)}.{nameof(mediumLock.Release)} when not closed - unlocking {nameof(portLocksSyncToken)}");
                    return true;
                }
                foreach (var portLock in portLocks.Values)
                {
                    portLock.Release();
                }

                if (!disposed)
                {
                    mediumLock.Release();
                }
                logger?.Debug(() => $"{nameof(InternalWaitAsync)} - {nameof(mediumLock)}.{nameof(mediumLock.Release)} when not closed - unlocking {nameof(portLocksSyncToken)}");
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Counterpart of a successful WaitAsync or CloseAndWaitAsync: it releases every port semaphore
    /// and then mediumLock. The port list is copied under the sync lock and released outside it.
    /// </summary>
    public void Release()
    {
        logger?.Debug(() => $"{nameof(Release)} - lock {nameof(portLocksSyncToken)}");
        IEnumerable<PortSemaphore> portSemaphores;
        lock (portLocksSyncToken)
        {
            if (blocked)
            {
                logger?.Debug(() => $"{nameof(Release)} - unlocking {nameof(portLocksSyncToken)}");
                return;
            }
            portSemaphores = portLocks.Values.ToList();
        }

        logger?.Debug(() => $"{nameof(Release)} - {nameof(portLocksSyncToken)} unlocked");
        foreach (var semaphore in portSemaphores)
        {
            semaphore.Release();
        }

        mediumLock.Release();
    }

    public void ReleaseAll()
    {
        logger?.Debug(() => $"{nameof(ReleaseAll)} - lock {nameof(portLocksSyncToken)}");
        lock (portLocksSyncToken)
        {
            blocked = true;
            var items = new List<PortSemaphore>(portLocks.Values);
            portLocks.Clear();
            foreach (var portLock in items)
            {
                portLock.ReleaseAll();
                portLock.Dispose();
            }

            // Each Release either frees one pending waiter, leaving the count at 0, or raises the
            // count to 1. The loop therefore wakes every queued medium waiter, and each one then
            // finds blocked set.
            while (mediumLock.CurrentCount == 0)
            {
                mediumLock.Release();
            }
        }
        logger?.Debug(() => $"{nameof(ReleaseAll)} - {nameof(portLocksSyncToken)} unlocked");
    }

    /// <summary>
    /// Releases only that port's semaphore, and does nothing when the port is unknown or blocked is
    /// set.
    /// </summary>
    public void Release(string port)
    {
        logger?.Debug(() => $"{nameof(Release)} - lock {nameof(portLocksSyncToken)}");
        PortSemaphore portSemaphore;
        lock (portLocksSyncToken)
        {
            if (blocked)
            {
                logger?.Debug(() => $"{nameof(Release)} - unlocking {nameof(portLocksSyncToken)}");
                return;
            }

            portLocks.TryGetValue(port, out portSemaphore);
        }

        logger?.Debug(() => $"{nameof(Release)} - {nameof(portLocksSyncToken)} unlocked");
        portSemaphore?.Release();
    }

    /// <summary>
    /// For a known port it waits only on that port's semaphore. For an unknown port it first takes
    /// the medium lock and waits on every existing port, so that no port is in use while portLocks
    /// gains an entry. If another caller added the same port in the meantime, the existing
    /// semaphore is reused. When the medium is closed it returns false and adds nothing.
    /// </summary>
    public async Task<bool> GetOrCreatePortAndWaitAsync(string port)
    {
        PortSemaphore portSemaphore;
        Task<bool> waitTask = null;
        Task mediumWaitTask = null;
        logger?.Debug(() => $"{nameof(GetOrCreatePortAndWaitAsync)} - WaitAsync - lock {nameof(portLocksSyncToken)}");

        lock (portLocksSyncToken)
        {
            if (blocked)
            {
                logger?.Debug(() => $"{nameof(GetOrCreatePortAndWaitAsync)} - WaitAsync - unlocking {nameof(portLocksSyncToken)}");

                return false;
            }

            if (portLocks.TryGetValue(port, out portSemaphore))
            {
                waitTask = portSemaphore.WaitAsync();
            }
            else
            {
                mediumWaitTask = mediumLock.WaitAsync();
            }
        }

        logger?.Debug(() => $"{nameof(GetOrCreatePortAndWaitAsync)} - WaitAsync - {nameof(portLocksSyncToken)} unlocked");

        if (mediumWaitTask != null)
        {
            var tasks = new Dictionary<PortSemaphore, Task<bool>>();
            try
            {
                await mediumWaitTask.ConfigureAwait(false);

                logger?.Debug(() => $"{nameof(GetOrCreatePortAndWaitAsync)} - {nameof(portLocks)} to dictionary - lock {nameof(portLocksSyncToken)}");
                lock (portLocksSyncToken)
                {
                    if (blocked)
                    {
                        logger?.Debug(() => $"{nameof(GetOrCreatePortAndWaitAsync)} - {nameof(portLocks)} to dictionary - unlocking {nameof(portLocksSyncToken)}");

                        return false;
                    }

                    // Keyed by semaphore so the finally block can release exactly those whose wait
                    // reported true.
                    tasks = portLocks.ToDictionary(p => p.Value, p => p.Value.WaitAsync());
                }

                logger?.Debug(() => $"{nameof(GetOrCreatePortAndWaitAsync)} - {nameof(portLocks)} to dictionary - {nameof(portLocksSyncToken)} unlocked");

                await Task.WhenAll(tasks.Values).ConfigureAwait(false);

                logger?.Debug(() => $"{nameof(GetOrCreatePortAndWaitAsync)} - add portLock - lock {nameof(portLocksSyncToken)}");
                lock (portLocksSyncToken)
                {
                    if (closed)
                    {
                        logger?.Debug(() => $"{nameof(GetOrCreatePortAndWaitAsync)} - add portLock - unlocking {nameof(portLocksSyncToken)}");
                        return false;
                    }
                    if (!portLocks.TryGetValue(port, out portSemaphore))
                    {
                        portSemaphore = new PortSemaphore();
                        portLocks.Add(port, portSemaphore);
                    }
                }

                logger?.Debug(() => $"{nameof(GetOrCreatePortAndWaitAsync)} - add portLock - {nameof(portLocksSyncToken)} unlocked");
                waitTask = portSemaphore.WaitAsync();
            }
            finally
            {
                // Runs on every exit path. It releases the ports that were acquired and then the
                // medium lock, so creating a port never keeps the medium held. tasks is empty when
                // the method returns before the port waits start.
                foreach (var task in tasks.Where(p => p.Value.Result))
                {
                    task.Key.Release();
                }

                mediumLock.Release();
            }
        }

        // The wait on the port itself happens after the medium lock has been given back.
        return await waitTask.ConfigureAwait(false);
    }

    /// <summary>
    /// Removes the port first, so later lookups fail, then releases its waiters and disposes it.
    /// </summary>
    public void RemoveAndReleaseAllPort(string port)
    {
        logger?.Debug(() => $"{nameof(RemoveAndReleaseAllPort)} - lock {nameof(portLocksSyncToken)}");
        lock (portLocksSyncToken)
        {
            if (blocked)
            {
                logger?.Debug(() => $"{nameof(RemoveAndReleaseAllPort)} - unlocking {nameof(portLocksSyncToken)}");
                return;
            }

            if (portLocks.TryGetValue(port, out var portSemaphore))
            {
                portLocks.Remove(port);
                portSemaphore.ReleaseAll();
                portSemaphore.Dispose();
            }
        }
        logger?.Debug(() => $"{nameof(RemoveAndReleaseAllPort)} - {nameof(portLocksSyncToken)} unlocked");
    }

    /// <summary>
    /// Throws MediumException through GetPortSemaphore when the port does not exist; use
    /// WaitIfExistsAsync to get false instead.
    /// </summary>
    public Task<bool> WaitAsync(string port)
    {
        logger?.Debug(() => $"{nameof(WaitAsync)} - lock {nameof(portLocksSyncToken)}");

        Task<bool> waitTask;
        lock (portLocksSyncToken)
        {
            if (blocked)
            {
                logger?.Debug(() => $"{nameof(WaitAsync)} - unlocking {nameof(portLocksSyncToken)}");

                return Task.FromResult(false);
            }
            var portSemaphore = GetPortSemaphore(port);
            waitTask = portSemaphore.WaitAsync();
        }

        logger?.Debug(() => $"{nameof(WaitAsync)} - {nameof(portLocksSyncToken)} unlocked");
        return waitTask;
    }

    public Task<bool> WaitIfExistsAsync(string port)
    {
        logger?.Debug(() => $"{nameof(WaitIfExistsAsync)} - lock {nameof(portLocksSyncToken)}");

        Task<bool> waitTask;
        lock (portLocksSyncToken)
        {
            if (blocked)
            {
                logger?.Debug(() => $"{nameof(WaitIfExistsAsync)} - unlocking {nameof(portLocksSyncToken)}");

                return Task.FromResult(false);
            }
            var portSemaphore = GetPortSemaphore(port, false);
            waitTask = portSemaphore?.WaitAsync();
        }

        logger?.Debug(() => $"{nameof(WaitIfExistsAsync)} - {nameof(portLocksSyncToken)} unlocked");
        return waitTask ?? Task.FromResult(false);
    }

    /// <summary>
    /// Returns false without waiting when the port does not exist or blocked is set.
    /// </summary>
    public Task<bool> CloseAndWaitAsync(string port)
    {
        logger?.Debug(() => $"{nameof(CloseAndWaitAsync)} - lock {nameof(portLocksSyncToken)}");

        Task<bool> closeTask;
        lock (portLocksSyncToken)
        {
            if (blocked)
            {
                return Task.FromResult(false);
            }
            var portSemaphore = GetPortSemaphore(port, false);
            closeTask = portSemaphore?.CloseAndWaitAsync();
        }

        logger?.Debug(() =>
            $"{nameof(IsClosed)} - {nameof(portLocksSyncToken)} unlocked");
        return closeTask ?? Task.FromResult(false);
    }

    public bool IsClosed
    {
        get
        {
            logger?.Debug(() => $"{nameof(IsClosed)} - lock {nameof(portLocksSyncToken)}");
            lock (portLocksSyncToken)
            {
                logger?.Debug(() => $"{nameof(IsClosed)} - unlocking {nameof(portLocksSyncToken)}");
                return closed;
            }
        }
    }

    private PortSemaphore GetPortSemaphore(string port, bool required = true)
    {
        // The non-short-circuit & makes TryGetValue run every time, so portSemaphore is always
        // assigned. It throws only when the port is missing and required is true. Callers hold
        // portLocksSyncToken around this call.
        if (!portLocks.TryGetValue(port, out var portSemaphore) & required)
        {
            throw new MediumException(ErrorId.OpenFailed,
                false,
                $"Medium is not open for port: {port}");
        }

        return portSemaphore;
    }

    private void Dispose(bool disposing)
    {
        logger?.Debug($"{nameof(Dispose)}ing ControllerSemaphore");
        if (disposed)
        {
            return;
        }
        if (disposing)
        {
            logger?.Debug(() => $"{nameof(Dispose)}ing - lock {nameof(portLocksSyncToken)}");
            lock (portLocksSyncToken)
            {
                // Set under the sync lock because the release paths read it under that same lock
                // before calling mediumLock.Release.
                disposed = true;
            }

            logger?.Debug(() => $"{nameof(Dispose)}ing - {nameof(portLocksSyncToken)} unlocked");

            mediumLock.Dispose();

            foreach (var semaphore in portLocks.Values)
            {
                semaphore.Dispose();
            }
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
