/*
 * Keeps one holder per connection key, pairing an office system with a monitor lock and an abort
 * flag, in a concurrent dictionary of a singleton export. RegisterConnection adds a holder and
 * UnregisterConnection removes it. In between, callers take the lock with LockAndGetConnection and
 * release it with UnlockConnection. An unknown key makes each method a no-op or return null,
 * except IsAbortRequested, which returns true.
 */
using System.Collections.Concurrent;
using Galmeria.Office.DataProvider;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.Office
{
    [Export(typeof(IOasConnectionManager), IsSingleton = true)]
	internal class OasConnectionManager : IOasConnectionManager
	{
        private readonly ConcurrentDictionary<OfficeConnectionKey, OfficeSystemHolder> currentConnections = new ConcurrentDictionary<OfficeConnectionKey, OfficeSystemHolder>();

        public IOfficeSystem GetConnection(OfficeConnectionKey connectionKey)
        {
            OfficeSystemHolder officeSystemHolder;
            currentConnections.TryGetValue(connectionKey, out officeSystemHolder);
            // Taking and at once releasing the lock makes this call wait until another thread
            // holding the connection lets go; the caller holds no lock afterwards.
            officeSystemHolder?.Lock();
            officeSystemHolder?.Unlock();
            return officeSystemHolder?.OfficeSystem;
        }

        public IOfficeSystem LockAndGetConnection(OfficeConnectionKey connectionKey)
        {
            OfficeSystemHolder officeSystemHolder;
            currentConnections.TryGetValue(connectionKey, out officeSystemHolder);
            // The lock is still held on return, so UnlockConnection must follow on the same
            // thread, as Monitor.Exit needs the owning thread.
            officeSystemHolder?.Lock();
            return officeSystemHolder?.OfficeSystem;
        }

        public void UnlockConnection(OfficeConnectionKey connectionKey)
        {
            OfficeSystemHolder officeSystemHolder;
            currentConnections.TryGetValue(connectionKey, out officeSystemHolder);
            officeSystemHolder?.Unlock();
        }

        public void RequestAbort(OfficeConnectionKey connectionKey)
        {
            OfficeSystemHolder officeSystemHolder;
            currentConnections.TryGetValue(connectionKey, out officeSystemHolder);
            officeSystemHolder?.RequestAbort();
        }

        public bool IsAbortRequested(OfficeConnectionKey connectionKey)
        {
            OfficeSystemHolder officeSystemHolder;
            currentConnections.TryGetValue(connectionKey, out officeSystemHolder);
            // A key with no holder, for instance after unregistering, reports true, the same as an
            // explicit abort.
            return officeSystemHolder?.IsAbortRequested ?? true;
        }

        public void RegisterConnection(OfficeConnectionKey connectionKey, IOfficeSystem officeSystem)
        {
            // The update delegate returns the existing holder, so registering a key twice keeps
            // the first office system and its lock.
            currentConnections.AddOrUpdate(connectionKey,
                key => OfficeSystemHolder.Create(officeSystem),
                (key, holder) => holder);
        }

        public void UnregisterConnection(OfficeConnectionKey connectionKey)
        {
            OfficeSystemHolder officeSystemHolder;
            currentConnections.TryRemove(connectionKey, out officeSystemHolder);
            // Removal comes first, so no new lookup finds the holder; Exit needs this thread to
            // own the lock from an earlier LockAndGetConnection.
            officeSystemHolder?.Unlock();
        }

        public bool ConnectionExists(OfficeConnectionKey connectionKey)
        {
            OfficeSystemHolder officeSystemHolder;
            currentConnections.TryGetValue(connectionKey, out officeSystemHolder);
            return officeSystemHolder != null;
        }
	}

    internal class OfficeSystemHolder
    {
        public IOfficeSystem OfficeSystem { get; private set; }
        public object SyncObject { get; private set; }

        private int abortRequested = 0;
        /// <summary>
        /// The flag only goes from 0 to 1, so this exchange writes back the value it found and
        /// serves as an atomic read.
        /// </summary>
        public bool IsAbortRequested => System.Threading.Interlocked.CompareExchange(ref abortRequested, abortRequested, (1)) == 1;

        public void RequestAbort()
        {
            System.Threading.Interlocked.Exchange(ref abortRequested, (1));
        }

        public OfficeSystemHolder(IOfficeSystem officeSystem)
        {
            OfficeSystem = officeSystem;
            SyncObject = new object();
        }

        public void Lock()
        {
            System.Threading.Monitor.Enter(SyncObject);
        }

        public void Unlock()
        {
            System.Threading.Monitor.Exit(SyncObject);
        }

        public static OfficeSystemHolder Create(IOfficeSystem officeSystem)
        {
            return new OfficeSystemHolder(officeSystem);
        }
    }
}
