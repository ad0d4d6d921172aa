/*
 * One lazily built cache entry: the factory creates the payload on first retrieval, and every
 * retrieval updates the eviction metadata under a per-item lock.
 */
using System;

using Galmeria.Phoenix.BusinessLogic.GenericCache;

namespace Galmeria.Phoenix.BusinessLogic.GenericCache
{
    public class CacheItem<TPayload, TMetadata>
    {
        private TPayload payload = default;
        private readonly Func<TPayload, TPayload> payloadCopyFunc;
        private readonly Func<TPayload> factory;
        private readonly IEvictionStrategy<TMetadata> evictionStrategy;
        private readonly object locker;
        internal TMetadata Metadata { get; private set; }

        internal CacheItem(Func<TPayload> factory, Func<TPayload, TPayload> payloadCopyFunc, IEvictionStrategy<TMetadata> evictionStrategy)
        {
            this.factory = factory;
            this.payloadCopyFunc = payloadCopyFunc;
            this.evictionStrategy = evictionStrategy;
            locker = new object();
            Metadata = evictionStrategy.GetInitialMetadata();
        }

        /// <summary>
        /// Metadata is updated before the null check, so every access counts, including the one
        /// that builds the payload. If the factory returns null, the next call runs it again.
        /// </summary>
        public TPayload RetrievePayload()
        {
            lock (locker)
            {
                Metadata = evictionStrategy.UpdateOnAccess(Metadata);
                if (payload is null)
                {
                    payload = factory();
                }

                // Callers receive the copy function's result, so with a deep-copying function they
                // never hold the stored instance.
                return payloadCopyFunc(payload);
            }
        }
    }
}
