/*
 * Caches, per requested time range, which sessions were loaded for it, and keeps each session
 * object once, keyed by its id and runtime type. AddOrUpdate stores a range's list as closed or
 * open, TryGetValue rebuilds the list from the shared session store, and InvalidateSession drops
 * affected closed ranges, all open ranges and any sessions no longer referenced. All three take
 * one lock, so the two range maps and the session store change together.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;

namespace Syrora.OneApp.Module.HearingFitness.Core.Sessions;

/// <summary>
/// Provides a cache for instrument sessions.
/// </summary>
public class InstrumentSessionsCache
{
    /// <summary>
    /// Ranges whose sessions all end at or before the range's end; every invalidation empties this
    /// map.
    /// </summary>
    private readonly ConcurrentDictionary<Range<DateTimeOffset>, (long, Type)[]> _openResults;
    /// <summary>
    /// Ranges holding a session that ends after the range's end; these survive an invalidation
    /// unless a counter names one of their sessions.
    /// </summary>
    private readonly ConcurrentDictionary<Range<DateTimeOffset>, (long, Type)[]> _closedResults;
    /// <summary>
    /// One instance per (id, type), shared by every range that lists it; a later add replaces the
    /// stored object.
    /// </summary>
    private readonly ConcurrentDictionary<(long, Type Type), SessionBase> _sessions;

    private readonly object _lock = new();

    public InstrumentSessionsCache()
    {
        _openResults = new ConcurrentDictionary<Range<DateTimeOffset>, (long, Type)[]>();
        _closedResults = new ConcurrentDictionary<Range<DateTimeOffset>, (long, Type)[]>();
        _sessions = new ConcurrentDictionary<(long, Type), SessionBase>();
    }

    public bool TryGetValue(Range<DateTimeOffset> range, out IReadOnlyList<SessionBase> sessions)
    {
        lock (_lock)
        {
            // Open results are checked first, so a range found in both maps returns the open list.
            if (!_openResults.TryGetValue(range, out var mapping) && !_closedResults.TryGetValue(range, out mapping))
            {
                sessions = [];
                return false;
            }

            sessions = mapping.Select(id => _sessions[id]).ToArray();
            return true;
        }
    }

    public void AddOrUpdate(Range<DateTimeOffset> range, IReadOnlyList<SessionBase> sessions)
    {
        lock (_lock)
        {
            // Only keys are stored per range, so a session re-added under another range updates
            // what both ranges return.
            var mapping = sessions.Select(x => (x.SessionId, x.GetType())).ToArray();

            // Example: range ending at 18:00 with a session ending at 18:30 goes to closed
            // results.
            if (sessions.Max(x => x.SessionEnd) > range.To)
            {
                _closedResults.AddOrUpdate(range, mapping, (_, _) => mapping);
            }
            else
            {
                _openResults.AddOrUpdate(range, mapping, (_, _) => mapping);
            }

            foreach (var session in sessions)
            {
                _sessions.AddOrUpdate((session.SessionId, session.GetType()), session, (_, _) => session);
            }
        }
    }

    public void InvalidateSession(IEnumerable<Counter> reason)
    {
        lock (_lock)
        {
            // Counters are matched on SessionIncrementalId against the first tuple item, the
            // session id, ignoring type.
            var updatedIds = reason.Select(x => x.SessionIncrementalId);
            var rangesToRemove = _closedResults
                .Where(x => x.Value.Any(tuple => updatedIds.Contains(tuple.Item1)))
                .ToList();

            foreach (var rangeToRemove in rangesToRemove)
            {
                _closedResults.Remove(rangeToRemove.Key, out _);
            }

            // Open results are dropped on every invalidation, whatever the counters contain.
            _openResults.Clear();

            // Necessary when same (primaryKey, Type) could appear in the open and closed session list.
            var unusedIds = _sessions.Keys.Except(_closedResults.SelectMany(x => x.Value));
            // Removes every session not listed by a remaining closed range.
            foreach (var id in unusedIds)
            {
                _sessions.Remove(id, out _);
            }
        }
    }
}
