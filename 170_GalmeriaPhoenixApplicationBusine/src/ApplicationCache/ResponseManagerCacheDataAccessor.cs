/*
 * Caches computed response curves for each fitting session in session-scoped cache storage, and
 * drops entries by session, by side, by changed curve type and program, or by represcription.
 * Reads and writes of the cached dictionary happen while holding the object that dataStorage.Lock
 * returns for the session. UpdateCachedData runs a caller-supplied factory outside that lock, so a
 * separate per-session map marks each requested definition as Pending. Any Invalidate that hits a
 * Pending definition switches it to Invalidated. When the factory returns, curves invalidated in
 * the meantime are still returned to the caller but are not stored. OnSessionClosed discards the
 * session's map.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache
{
    [Export(new[] { typeof(IResponseManagerCacheDataAccessor), typeof(IApplicationCacheDataAccessor) }, IsSingleton = true)]
    internal class ResponseManagerCacheDataAccessor : IResponseManagerCacheDataAccessor, IApplicationCacheDataAccessor, ILoggable
    {
        // Tracking states used by UpdateCachedData: a definition becomes Pending when an update
        // requests it, and moves to Invalidated only from Pending, in MarkCurveAsInvalidated.
        private enum CurveUpdateState
        {
            Pending,
            Invalidated,
        }

        private readonly IApplicationCacheDataStorage dataStorage;

        // Counts UpdateCachedData calls in progress across all sessions, not per session; it is
        // read and written only under updateCachedDataInProgressLock.
        private int updateCachedDataInProgress;
        private readonly object updateCachedDataInProgressLock = new object();
        // Maps each session id to its definition-to-state map; inner entries stay until a later
        // update clears them or the session is closed.
        private ConcurrentDictionary<string, ConcurrentDictionary<ResponseDefinition, CurveUpdateState>> curveUpdateStates
            = new ConcurrentDictionary<string, ConcurrentDictionary<ResponseDefinition, CurveUpdateState>>();

        [ImportingConstructor]
        public ResponseManagerCacheDataAccessor(IApplicationCacheDataStorage dataStorage,
            [Instance(IsOptional = true)] ILogging<ResponseManagerCacheDataAccessor> logging = null)
        {
            this.Logging = logging;
            this.dataStorage = dataStorage;
        }

        public ILogging Logging { get; private set; }

        // Empties the whole cached dictionary and marks every tracked definition; only those still
        // Pending actually change state.
        public void Invalidate(string fittingSessionId)
        {
            using (var cacheLock = this.dataStorage.Lock(fittingSessionId))
            {
                cacheLock.Cache.Get<ResponseManagerData>().Clear();
                foreach (var key in this.GetCurveUpdateStates(fittingSessionId).Keys)
                {
                    this.MarkCurveAsInvalidated(fittingSessionId, key);
                }

                this.Log().Info("Invalidate: {0}", fittingSessionId);
            }
        }

        public void Invalidate(string fittingSessionId, StrictSide[] sides)
        {
            // With a null side list, nothing is cleared or marked.
            if (sides == null) return;
            using (var cacheLock = this.dataStorage.Lock(fittingSessionId))
            {
                cacheLock.Cache.Get<ResponseManagerData>().Clear(sides);
                foreach (var key in this.GetCurveUpdateStates(fittingSessionId).Keys.Where(x => sides.Contains(x.Side)))
                {
                    this.MarkCurveAsInvalidated(fittingSessionId, key);
                }

                foreach (var s in sides)
                {
                    this.Log().Info("Invalidate: {0} {1}", fittingSessionId, s);
                }
            }
        }

        // Returns true only when every requested definition was found. Null input sets both
        // outputs to null and returns true; an empty array gives two empty arrays and true.
        // cachedData keeps request order but skips misses, so its indexes do not line up with
        // responseDefinition.
        public bool GetCachedData(string fittingSessionId, ResponseDefinition[] responseDefinition, out ResponseCurve[] cachedData, out ResponseDefinition[] missingData)
        {
            if (responseDefinition == null)
            {
                cachedData = null;
                missingData = null;
                return true;
            }

            var noMisses = true;
            using (var cacheLock = this.dataStorage.Lock(fittingSessionId))
            {
                var cache = cacheLock.Cache.Get<ResponseManagerData>();
                var cachedDataList = new List<ResponseCurve>();
                var missingDataList = new List<ResponseDefinition>();
                foreach (var item in responseDefinition)
                {
                    if (cache.ResponseCurve.TryGetValue(item, out var responseCurve))
                    {
                        cachedDataList.Add(responseCurve);
                    }
                    else
                    {
                        missingDataList.Add(item);
                        noMisses = false;
                    }
                }

                cachedData = cachedDataList.ToArray();
                missingData = missingDataList.ToArray();
                this.LogData(missingData);
            }

            return noMisses;
        }

        public ResponseCurve[] UpdateCachedData(string fittingSessionId, ResponseDefinition[] responseDefinitions,
            Func<ResponseDefinition[], ResponseCurve[]> newDataFactory)
        {
            var curveUpdateStatesForSession = this.GetCurveUpdateStates(fittingSessionId);

            lock (this.updateCachedDataInProgressLock)
            {
                // The pending map is cleared only by the call that raises the counter from 0 to 1.
                // For example, if update A raises it to 1 and update B then raises it to 2, B
                // leaves A's Pending entries in place.
                if (++this.updateCachedDataInProgress == 1)
                {
                    curveUpdateStatesForSession.Clear();
                }

                foreach (var x in responseDefinitions)
                {
                    // TryAdd keeps any existing state, so a definition already marked Invalidated
                    // is not reset to Pending.
                    curveUpdateStatesForSession.TryAdd(x, CurveUpdateState.Pending);
                }
            }

            try
            {
                // The factory runs without the storage lock, so Invalidate calls can run during
                // it; the Pending and Invalidated states are how those calls become visible
                // afterwards.
                var newData = newDataFactory(responseDefinitions);

                // A null or empty result is returned as is, and nothing is stored.
                if (newData == null || !newData.Any())
                {
                    return newData;
                }

                using (var cacheLock = this.dataStorage.Lock(fittingSessionId))
                {
                    var cache = cacheLock.Cache.Get<ResponseManagerData>();
                    // The lookup key is true when the definition is untracked or not Invalidated.
                    // Example: a request for d1 and d2, where d2 is invalidated while the factory
                    // runs, gives true = {d1} and false = {d2}. Only d1 is stored, but both curves
                    // are returned. A key with no items gives an empty sequence.
                    var invalidatedDuringUpdate = newData.ToLookup(x => !curveUpdateStatesForSession.TryGetValue(x.Definition, out var state) || state != CurveUpdateState.Invalidated);

                    var oldData = invalidatedDuringUpdate[false].ToArray();
                    var data = invalidatedDuringUpdate[true].ToArray();
                    foreach (var item in data)
                    {
                        cache.ResponseCurve[item.Definition] = item;
                    }

                    this.LogNewData(data);
                    this.LogDataInvalidatedDuringUpdate(oldData);

                    return newData;
                }
            }
            finally
            {
                // Decrementing in finally means a throwing factory or storage call still lowers
                // the counter; otherwise it would stay above zero, and later updates would never
                // clear the pending map.
                lock (this.updateCachedDataInProgressLock)
                {
                    this.updateCachedDataInProgress--;
                }
            }
        }

        public void Invalidate(string fittingSessionId, Sideable<ChangedResponseCurve[]> changedCurves)
        {
            // The cast to object makes this a reference null check that bypasses any == operator
            // defined on Sideable.
            if ((object)changedCurves == null)
            {
                return;
            }

            using (var cacheLock = this.dataStorage.Lock(fittingSessionId))
            {
                foreach (var curve in changedCurves.AsEnumerable().SelectMany(x => x))
                {
                    // IsMatching compares only curve type and programs, so pending definitions on
                    // every side can match a change reported for one side.
                    foreach (var key in this.GetCurveUpdateStates(fittingSessionId).Keys.Where(x => IsMatching(x, curve)))
                    {
                        this.MarkCurveAsInvalidated(fittingSessionId, key);
                    }
                }

                var cachedCurves = cacheLock.Cache.Get<ResponseManagerData>();
                // Pending definitions were already marked above, so in-flight updates still see
                // the change even when this early return is taken.
                if (!cachedCurves.ResponseCurve.Any())
                {
                    // If there is no cached data we don't care if it changes
                    return;
                }

                foreach (var side in changedCurves.StrictSides())
                {
                    foreach (var changedCurve in changedCurves.Value(side))
                    {
                        // Keys are gathered into an array before removal, so the dictionary is not
                        // changed while it is being enumerated.
                        var removed = GetKeys(cachedCurves.ResponseCurve, changedCurve);
                        Utils.Remove(cachedCurves.ResponseCurve, removed);
                        this.LogInvalidatedData(removed);
                    }
                }
            }
        }

        public void Invalidate(string fittingSessionId, ReprescriptionCases represcriptionCases)
        {
            // A null argument falls back to clearing the whole session. That overload takes the
            // lock itself, so it is called before this method locks.
            if ((object)represcriptionCases == null)
            {
                this.Invalidate(fittingSessionId);
                return;
            }

            using (var cacheLock = this.dataStorage.Lock(fittingSessionId))
            {
                var cache = cacheLock.Cache.Get<ResponseManagerData>();
                // A set merges the sides of all represcriptions without duplicates; with no
                // represcriptions it stays empty, and nothing is marked or cleared.
                var sides = new HashSet<StrictSide>();
                foreach (var represcription in represcriptionCases.Represcriptions)
                {
                    sides.UnionWith(represcription.Programs.StrictSides());
                }

                foreach (var key in this.GetCurveUpdateStates(fittingSessionId).Keys.Where(x => sides.Contains(x.Side)))
                {
                    this.MarkCurveAsInvalidated(fittingSessionId, key);
                }

                cache.Clear(sides.ToArray());
            }
        }

        public void OnSessionClosed(string fittingSessionId)
        {
            // Only the tracking states are dropped; the cached curves in dataStorage are not
            // touched here.
            this.curveUpdateStates.TryRemove(fittingSessionId, out _);
        }

        private void MarkCurveAsInvalidated(string fittingSessionId, ResponseDefinition curveDefinition)
        {
            // TryUpdate with Pending as the comparison value changes only Pending entries;
            // Invalidated ones, and definitions absent from the map, are left as they are.
            this.GetCurveUpdateStates(fittingSessionId).TryUpdate(curveDefinition, CurveUpdateState.Invalidated, CurveUpdateState.Pending);
        }

        private static ResponseDefinition[] GetKeys(Dictionary<ResponseDefinition, ResponseCurve> cachedCurves,
            ChangedResponseCurve changedCurve)
        {
            return cachedCurves.Where(curve => IsMatching(curve.Key, changedCurve)).Select(curve => curve.Key)
                .ToArray();
        }

        // A null or empty program list matches any program of the same curve type. Example: a
        // change of type X with programs {P1} matches key (X, P1) but not (X, P2); with no
        // programs it matches both.
        private static bool IsMatching(ResponseDefinition key, ChangedResponseCurve changedCurve)
        {
            return key.CurveType == changedCurve.CurveType &&
                   (changedCurve.Programs == null || !changedCurve.Programs.Any() ||
                    changedCurve.Programs.Contains(key.Program));
        }

        private void LogData(ResponseDefinition[] missingData)
        {
            // Returns early when Info logging is off, so no readable strings are built.
            if (!this.Log().IsInfoEnabled || missingData == null) return;
            foreach (var item in missingData)
            {
                this.Log().Info("Missed {0}:", ToReadableString(item));
            }
        }

        private void LogNewData(ResponseCurve[] newData)
        {
            if (!this.Log().IsInfoEnabled || newData == null) return;
            foreach (var item in newData)
            {
                this.Log().Info("Added: {0}", ToReadableString(item.Definition));
            }
        }

        private void LogDataInvalidatedDuringUpdate(ResponseCurve[] data)
        {
            if (!this.Log().IsInfoEnabled || data == null) return;
            foreach (var item in data)
            {
                this.Log().Info("Invalidated during update: {0}", ToReadableString(item.Definition));
            }
        }

        private void LogInvalidatedData(ResponseDefinition[] removed)
        {
            if (!this.Log().IsInfoEnabled || removed == null) return;
            foreach (var item in removed)
            {
                this.Log().Info("Removed {0}:", ToReadableString(item));
            }
        }

        private static string ToReadableString(ResponseDefinition item)
        {
            // Joins the definition's fields with slashes for log lines.
            return $"{item.Side}/{item.Program}/{item.ResponseType}/{item.CurveType}/{item.StimuliType}/{item.Stimuli}";
        }

        private ConcurrentDictionary<ResponseDefinition, CurveUpdateState> GetCurveUpdateStates(string fittingSessionId)
        {
            // Creates an empty map on first use, so calls made after OnSessionClosed start a fresh
            // map for that session.
            return curveUpdateStates.GetOrAdd(fittingSessionId, x => new ConcurrentDictionary<ResponseDefinition, CurveUpdateState>());
        }
    }

    /// <summary>
    /// Serializable session cache payload that maps each response definition to its computed curve.
    /// </summary>
    [DataContract]
    [SessionDataContract]
    public sealed class ResponseManagerData : GenericCacheData
    {
        [DataMember(Order = 10)]
        public Dictionary<ResponseDefinition, ResponseCurve> ResponseCurve { get; set; }

        public ResponseManagerData()
        {
            this.ResponseCurve = new Dictionary<ResponseDefinition, ResponseCurve>();
        }

        /// <summary>
        /// Builds a new dictionary from copies of each key and value; a null dictionary gives a
        /// copy with a null dictionary.
        /// </summary>
        public override GenericCacheData Copy()
        {
            return new ResponseManagerData
            {
                ResponseCurve = this.ResponseCurve?.Select(e => new KeyValuePair<ResponseDefinition, ResponseCurve>(e.Key?.Copy(), e.Value?.Copy())).ToDictionary(e => e.Key, e => e.Value),
            };
        }

        public void Clear()
        {
            this.ResponseCurve.Clear();
        }

        public void Clear(StrictSide[] sides)
        {
            // Matching keys are collected first, because removing from a Dictionary while
            // enumerating it throws.
            List<ResponseDefinition> keysOfResponsesToRemove = new List<ResponseDefinition>();
            foreach (var item in this.ResponseCurve)
            {
                if (sides.Contains(item.Key.Side))
                {
                    keysOfResponsesToRemove.Add(item.Key);
                }
            }

            foreach (var key in keysOfResponsesToRemove)
            {
                this.ResponseCurve.Remove(key);
            }
        }
    }
}
