/*
 * Scope guard for a CacheDataPackage: the constructor enters its SyncObject monitor and Dispose
 * exits it. Dispose must run on the thread that took the lock, and a second Dispose does nothing
 * because Cache is nulled.
 */
using System;
using System.Threading;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache
{
    internal sealed class CacheDataLocker : IDisposable {
        public CacheDataPackage Cache { get; private set; }

        public CacheDataLocker(CacheDataPackage cache) {
            Cache = cache;
            if (Cache != null)
                Monitor.Enter(Cache.SyncObject);
        }

        public void Dispose() {
            if (Cache != null) {
                Monitor.Exit(Cache.SyncObject);
                Cache = null;
            }
        }
    }
}
