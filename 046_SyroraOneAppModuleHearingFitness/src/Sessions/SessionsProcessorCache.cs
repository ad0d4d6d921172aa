/*
 * Wraps another sessions processor with a per-instrument result cache keyed by the requested
 * range. A cache hit returns the stored list, while a miss calls the wrapped processor and stores
 * its result. Stored counters reported by the tracker invalidate the affected instrument caches
 * through the subscription made in the constructor.
 */
namespace Syrora.OneApp.Module.HearingFitness.Core.Sessions;

using System.Collections.Concurrent;
using Syrora.OneApp.Lib.InternalFramework;
using Counters;
using Storage.Contracts.Counter;

internal class SessionsProcessorCache : ISessionsProcessor
{
    private readonly ISessionsProcessor _sessionProcessorImplementation;
    private readonly ConcurrentDictionary<string, InstrumentSessionsCache> _resultCaches;
    private readonly object _lock = new();

    public SessionsProcessorCache(
        ISessionsProcessor sessionProcessorImplementation,
        ICountersStoredTracker counterStoredTracker)
    {
        _resultCaches = new ConcurrentDictionary<string, InstrumentSessionsCache>();
        _sessionProcessorImplementation = sessionProcessorImplementation;
        counterStoredTracker.Subscribe(InvalidateCache);
    }

    public async Task<IReadOnlyList<SessionBase>> GetOrderedSessionsImpactingRangeAsync(string serialNumber, Range<DateTimeOffset> range,
        CancellationToken token = default)
    {
        var cache = GetOrAddInstrumentSessionCache(serialNumber);
        // The miss path holds no lock, so concurrent requests for the same range may each call the
        // wrapped processor.
        if (cache.TryGetValue(range, out var result))
        {
            return result;
        }
        var sessions = await _sessionProcessorImplementation.GetOrderedSessionsImpactingRangeAsync(serialNumber, range,
            token);
        cache.AddOrUpdate(range, sessions);
        return sessions;
    }
    private void InvalidateCache(IEnumerable<Counter> reason)
    {
        // Counters without a session incremental id are ignored, and serial numbers that have no
        // cache yet are skipped because nothing is stored for them.
        var counterGroups = reason
            .Where(x => x.SessionIncrementalId.HasValue)
            .GroupBy(x => x.SerialNumber);
        foreach (var grouped in counterGroups)
        {
            if (_resultCaches.TryGetValue(grouped.Key, out var cache))
            {
                cache.InvalidateSession(grouped);
            }            
        }
    }

    private InstrumentSessionsCache GetOrAddInstrumentSessionCache(string serialNumber)
    {
        // The lock ensures that only one cache instance is created per serial number.
        lock (_lock)
        {
            if (_resultCaches.TryGetValue(serialNumber, out var cache))
            {
                return cache;
            }

            return _resultCaches.GetOrAdd(serialNumber, new InstrumentSessionsCache());
        }
    }
}
