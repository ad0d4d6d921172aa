namespace Syrora.MpHal.HearingInstrumentCore.Caching
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Threading;

    /// <summary>
    /// Thread-safe cache intended to store simple objects that are cheap to create.
    /// Do NOT use this cache for applications that rely on charged equality!
    /// Use where for example the same model is used multiple times.
    /// See the Tests for further details.
    /// </summary>
    /// <typeparam name="TKey">Type of key used to lookup in cache.</typeparam>
    /// <typeparam name="TValue">Type of value to cache</typeparam>
    public sealed class ConcurrentCache<TKey, TValue>
    {
        /// <summary>
        /// cache of values
        /// we are using a lazy loader for threadsafe creation of values
        /// https://blogs.msdn.microsoft.com/pfxteam/2011/01/13/net-4-concurrentdictionary-and-lazy-a-beautiful-pairing/
        /// </summary>
        private readonly ConcurrentDictionary<TKey, Lazy<TimeStampValue>> cache;

        /// <summary>
        /// Serialises eviction only; lookups and inserts go through the ConcurrentDictionary
        /// without this lock.
        /// </summary>
        private readonly object lockObject = new object();

        // the values in the cache contains a timestamp of the last time they were fetched from the cache
        // so that we can keep the last used values in the cache when the are more items than the capacity
        private int nextTimeStamp;

        /// <summary>
        /// Gets or sets the value creator function. Does not have to be set if you always
        /// pass a value creator func when calling the method GetValue
        /// </summary>
        private Func<TKey, TValue> ValueCreatorFunc { get; set; }

        /// <summary>
        /// Gets max capacity of the cache. Use Count to determine the current number of items in the cache.
        /// </summary>
        public int Capacity { get; }

        /// <summary>
        /// Initializes constructor without valueCreatorFunc but with equality comparer to opt out of the specific checks
        /// If you are going to use this version of the constructor, you will need to provide 
        /// the valueCreatorFunc when calling the GetValue method.
        /// </summary>
        /// <param name="capacity">The maximum number of elements allowed in the Cache</param>
        /// <param name="equalityComparer">The comparer to use</param>
        public ConcurrentCache(int capacity, IEqualityComparer<TKey> equalityComparer = null)
            : this(capacity, key =>
                {
                    // This creator always throws. It is installed so ValueCreatorFunc is never
                    // null from this constructor. GetValue(key) therefore fails inside the Lazy,
                    // and the entry is removed again before the exception is rethrown.
                    throw new InvalidOperationException(
                        "This method cannot be called without specifying a value creator func in the constructor.");
                },
                equalityComparer) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConcurrentCache{TKey, TValue}"/> class.
        /// </summary>
        /// <param name="capacity">The maximum number of elements allowed in the Cache</param>
        /// <param name="valueCreatorFunc">A delegate function that creates the object to store in the cache</param>
        /// <param name="equalityComparer">
        /// Override the equality comparer check, passing the default equality comparer.
        /// Use this carefully as the default equality comparer will use reference equality.
        /// We will still check for Nulls of an different type really means that the developer should create their own comparer.</param>
        /// <exception cref="ArgumentException">If the cache size is to small, or the key has no way of comparing for equality</exception>
        public ConcurrentCache(int capacity, Func<TKey, TValue> valueCreatorFunc, IEqualityComparer<TKey> equalityComparer = null)
        {
            // Capacity must be at least 1.
            if (capacity < 1) throw new ArgumentException("max items cannot be less than 1!", nameof(capacity));

            //If you don't implement IEquatable, you need to supply a comparer.
            // Primitive types have built in comparers. We could check if TKey is a constrained primitive type.
            // Given that it often has to be run on a per call basis, we don't do it.
            if (equalityComparer == null
                && !typeof(IEquatable<TKey>).GetTypeInfo().IsAssignableFrom(typeof(TKey).GetTypeInfo()) &&
                !typeof(TKey).GetTypeInfo().IsPrimitive
                && typeof(TKey) != typeof(string)
                && typeof(TKey) != typeof(Version))
            {
                // Passing any comparer, including EqualityComparer<TKey>.Default, skips this
                // check.
                throw new ArgumentException(
                    "An implementation of IEqualityComparer needs to be provided when TKey is neither an implementation of IEquatable<TKey>, string, Version, nor a primitive type." +
                    "Override this check by passing EqualityComparer<TKey>.Default. " +
                    "Warning: reference equality will probably null any benefits of using the cache");
            }

            Capacity = capacity;
            ValueCreatorFunc = valueCreatorFunc;

            //If no comparer is provided, use the default one
            cache = new ConcurrentDictionary<TKey, Lazy<TimeStampValue>>(equalityComparer ?? EqualityComparer<TKey>.Default);

            // The counter starts at 0, so the first value created gets time stamp 1.
            nextTimeStamp = default(int);
        }

        /// <summary>
        /// Gets number of cached items.
        /// </summary>
        public int Count => cache.Count;

        /// <summary>
        /// Gets the cached value matching the specified key using the value creator func set in the constructor
        /// Because we are using a lazy loader, they will automatically be thread safe!
        /// Also, if two threads happen to call with the same value it will only call the Func once.
        /// </summary>
        /// <param name="key">Value of type TKey to look for in the cache.</param>
        /// <returns>Cached value</returns>
        /// <exception cref="InvalidOperationException">If the constructor did not have a valid value creator func</exception>
        public TValue GetValue(TKey key)
        {
            // Only reached when null was passed explicitly to the second constructor; the first
            // constructor installs a throwing creator instead.
            if (ValueCreatorFunc == null)
            {
                throw new InvalidOperationException(
                    "To use this method, a ValueCreatorFunc must have been provided through the constructor!");
            }

            return GetValue(key, ValueCreatorFunc);
        }

        /// <summary>
        /// Gets the cached value matching the specified key using the value creator func passable to the function
        /// Because we are using a lazy loader, they will automatically be thread safe!
        /// Also, if two threads happen to call with the same value it will only call the Func once.
        /// </summary>
        /// <param name="key">Value of type TKey to look for in the cache.</param>
        /// <param name="valueCreatorLocalFunc">A delegate function that creates the value to store in the cache</param>
        /// <returns>Cached value</returns>
        public TValue GetValue(TKey key, Func<TKey, TValue> valueCreatorLocalFunc)
        {
            // AddOrUpdate may run its delegates more than once under contention, but only one Lazy
            // is stored per key, and that Lazy runs the creator once. The update delegate reads
            // valueLazy.Value, so it either waits for a pending creation or runs it itself.
            var timeStamp = cache
                .AddOrUpdate(
                    key,
                    k => new Lazy<TimeStampValue>(() =>
                    {
                        // Lazy's default mode caches a thrown exception and rethrows it on every
                        // later read. The failed entry must leave the dictionary so that the next
                        // call retries the creator.
                        try
                        {
                            return new TimeStampValue
                            {
                                //store time stamp as an increasing counter value
                                TimeStamp = Interlocked.Increment(ref nextTimeStamp),
                                //assuming the key is a model, this would constitute the Model creation.
                                Value = valueCreatorLocalFunc(k),
                            };
                        }
                        catch (Exception)
                        {
                            // If we get an exception, we will not want to cache it. It should also be removed if somebody else has an Lazy with the exception
                            Lazy<TimeStampValue> _;
                            // Removes by key, so callers holding the same failed Lazy still see
                            // the exception, while later calls create a fresh entry.
                            cache.TryRemove(key, out _);
                            throw;
                        }
                    }),
                    (_, valueLazy) =>
                    {
                        //if the item is already in the cache, just update the timestamp when we last made use of it.
                        valueLazy.Value.TimeStamp = Interlocked.Increment(ref nextTimeStamp);
                        // Keeps the same Lazy, so the value is reused and only its time stamp
                        // moves forward.
                        return valueLazy;
                    }).Value;

            //Check if we exceeded the capacity
            if (cache.Count > Capacity)
            {
                //do this inside a lock so that we only do it once if multiple threads are adding items above the cache size.
                lock (lockObject)
                {
                    // Example: Capacity 3 and Count 5 gives 2 entries to remove. If another thread
                    // has already trimmed, this is 0 or less.
                    var numberOfItemsToRemove = cache.Count - Capacity;

                    //There might have been multiple threads doing the same in a weird scenario where we have entered multiple times.
                    if (numberOfItemsToRemove < 1)
                    {
                        // Nothing is left to trim, so return the value already fetched.
                        return timeStamp.Value;
                    }

                    //For each item to remove, remove oldest items
                    var items = cache.ToArray()
                        .OrderBy(pair => pair.Value.Value.TimeStamp)
                        .Take(numberOfItemsToRemove);

                    // The ordering runs here. The smallest time stamps are the least recently
                    // fetched entries. Reading pair.Value.Value forces any entry still pending
                    // creation to be created under the lock. The counter is an int, so after
                    // int.MaxValue fetches it wraps to negative values, and those entries sort
                    // first.
                    foreach (var item in items)
                    {
                        Lazy<TimeStampValue> _;
                        // Removing during the loop is allowed because items comes from the array
                        // snapshot taken by ToArray.
                        cache.TryRemove(item.Key, out _);
                    }
                }
            }

            // Returns the value captured before eviction, so the caller gets it even if its own
            // entry was just evicted.
            return timeStamp.Value;
        }

        /// <summary>
        /// Clear all cached items
        /// </summary>
        public void Clear()
        {
            // The time stamp counter keeps running; new entries continue from its current value.
            cache.Clear();
        }

        /// <summary>
        /// Container to use for TimeStamp and value
        /// </summary>
        private class TimeStampValue
        {
            /// <summary>
            /// Mutable so a cache hit can move the entry forward without replacing the Lazy.
            /// </summary>
            public long TimeStamp;

            public TValue Value;
        }
    }
}
