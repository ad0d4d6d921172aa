using System;

using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic.GenericCache;

namespace Galmeria.Phoenix.BusinessLogic.GenericCache
{
    public static class GenericCacheFactory
    {
        /// <summary>
        /// Provides a cache that ensure that the payload of the cache does not get leaked to the clients of the cache.
        /// The cache always deep coipes any payload it is handed, and provides deep copies to all consumers.
        /// </summary>
        public static GenericCache<TKey, TPayload, TMetadata> MakeSafe<TKey, TPayload, TMetadata>(Func<TKey, TPayload> factory, IEvictionStrategy<TMetadata> evictionStrategy)
            where TKey : IDeepCopy
            where TPayload : IDeepCopy
        {
            // Both key and payload must implement IDeepCopy; the cast assumes Copy returns the
            // same type and throws InvalidCastException if it does not.
            return new GenericCache<TKey, TPayload, TMetadata>(factory, key => (TKey)key.Copy(), payload => (TPayload)payload.Copy(), evictionStrategy);
        }

        /// <summary>
        /// Provides cache that does not perform deep copy involved when handing in the input or when returning results, thereby being faster and more suitable for objects that are known to be immutable.
        /// </summary>
        public static GenericCache<TKey, TPayload, TMetadata> MakeUnsafe<TKey, TPayload, TMetadata>(Func<TKey, TPayload> factory, IEvictionStrategy<TMetadata> evictionStrategy)
        {
            // Keys and payloads are passed through as they are, so callers share the stored
            // instances and any change they make shows up for every later caller.
            return new GenericCache<TKey, TPayload, TMetadata>(factory, key => key, payload => payload, evictionStrategy);
        }
    }
}
