/*
 * Guards a cached value so that eviction waits for all readers. The countdown starts at 1 for the
 * cache itself, and each AddLock and ReleaseLock adds or removes one.
 */
using System;
using System.Runtime.Caching;
using System.Threading;

namespace Syrora.SoundStudio.Player.Internal
{
    class CacheWrapper<TOut> : IDisposable
        where TOut : class
    {
        private readonly CountdownEvent exclusiveUse = new CountdownEvent(initialCount: 1);
        public CacheWrapper(TOut value)
        {
            Value = value;
        }

        public TOut Value { get; }

        public bool IsEvicted { get; private set; }

        /// <summary>
        /// Drops the cache's own count, then blocks until every reader has released. For example,
        /// two open holders give a count of 3, which drops to 2 here; disposal happens once both
        /// release.
        /// </summary>
        public void OnValueEvicted(CacheEntryRemovedArguments arguments)
        {
            IsEvicted = true;
            exclusiveUse.Signal();
            exclusiveUse.Wait();
            (Value as IDisposable)?.Dispose();
            Dispose();
        }

        public void AddLock()
        {
            exclusiveUse.AddCount();
        }

        public void ReleaseLock()
        {
            exclusiveUse.Signal();
        }

        public void Dispose()
        {
            exclusiveUse.Dispose();
        }
    }
}
