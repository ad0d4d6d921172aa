/*
 * Puts a read-through cache in front of a trimmer manager so that repeated reads of trimmer data
 * need not reach the inner service. Each read first rewrites its queries: the generic
 * active-program token is replaced by the session's current program, or the query is dropped when
 * no program is active. The rewritten queries are then looked up in a shared per-session cache
 * accessor. On a full hit, the cached values are returned. Otherwise only the missing queries go
 * to the inner service, through the accessor's update call, and the fetched values are merged with
 * the partial cached result. Modify and incompatible-trimmer calls pass straight through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache
{
    using ApplicationService.LoggingService;
    using ITrimmerManager = Galmeria.Phoenix.BusinessLogic.TrimmerManager.ITrimmerManager;

    /// <summary>
    /// Exported under the name "ServiceWrapperForUsageLogging" as a singleton. It wraps the inner
    /// service registered as "ServiceWrapperForCache".
    /// </summary>
    [Export("ServiceWrapperForUsageLogging", typeof(ITrimmerManager), IsSingleton = true)]
    sealed class TrimmerManagerCached : CachedServiceBase<ITrimmerManager>, ITrimmerManager, ILoggable
    {
        /// <summary>
        /// Shared store of cached query results per session. Its lookup calls report both the
        /// cached values and the queries still missing.
        /// </summary>
        private readonly ITrimmerManagerCacheDataAccessor trimmerCache;
        /// <summary>
        /// Supplies the session's active program, which rewrites every query before it is cached or
        /// forwarded.
        /// </summary>
        private readonly IProgramManager programManager;

        /// <summary>
        /// Logging service.
        /// </summary>
        public ILogging Logging { get; private set; }

        /// <summary>
        /// Logging is optional and defaults to null when no logger is registered.
        /// </summary>
        [ImportingConstructor]
        public TrimmerManagerCached(
            IProgramManager programManager,
            [Instance("ServiceWrapperForCache")] Lazy<ITrimmerManager> service,
            ITrimmerManagerCacheDataAccessor trimmerCache,
            [Instance(IsOptional = true)] ILogging<TrimmerManagerCached> logging = null
            )
            : base(service)
        {
            this.programManager = programManager;
            this.trimmerCache = trimmerCache;
            Logging = logging;
        }

        /// <summary>
        /// Wraps the single query in an array so it can go through the same rewriting as the batch
        /// methods.
        /// </summary>
        public string[] QueryTrimmerPaths(string sessionId, string query)
        {
            var queries = new[] { query };
            var rewrittenQueries = ReplaceActiveProgram(sessionId, queries);
            // An empty result here means the query named the active program while none was active.
            // An empty array is returned without touching the cache or the inner service.
            if (!rewrittenQueries.Any()) return Array.Empty<string>();

            // Single cannot fail here, because one input query yields at most one rewritten query.
            var replacedQuery = rewrittenQueries.Single();

            // The cache is keyed by the rewritten query. The same generic query therefore maps to
            // a separate entry for each active program.
            if (trimmerCache.GetCacheQueryData(sessionId, replacedQuery, out var data))
            {
                LogGetFromCache(queries);
                return data;
            }

            // On a miss, the accessor runs the callback against the inner service and returns the
            // value it stores.
            return trimmerCache.UpdateCacheQueryData(sessionId, replacedQuery, () => Service.QueryTrimmerPaths(sessionId, replacedQuery));
        }

        public Trimmer[] GetTrimmers(string sessionId, string[] queries)
        {
            var newQueries = ReplaceActiveProgram(sessionId, queries);
            // A false result can still fill cachedData with the hits. missingData then holds only
            // the queries the inner service must answer.
            if (trimmerCache.GetCacheData(sessionId, newQueries, out Trimmer[] cachedData, out var missingData))
            {
                LogGetFromCache(queries);
                return cachedData;
            }
            // Only the missing queries are sent to the inner service, and the accessor stores the
            // answers under this session.
            var data = trimmerCache.UpdateCacheData(sessionId, () => Service.GetTrimmers(sessionId, missingData));

            // Merges the partial cached result with the newly fetched data to produce the full
            // answer for all rewritten queries.
            return Utils.Merge(cachedData, data);
        }

        public void ModifyTrimmer(string sessionId, Trimmer[] trimmers) => Service.ModifyTrimmer(sessionId, trimmers);

        public MatrixTrimmer[] GetMatrixTrimmers(string sessionId, string[] queries)
        {
            var newQueries = ReplaceActiveProgram(sessionId, queries);
            if (trimmerCache.GetCacheData(sessionId, newQueries, out MatrixTrimmer[] cachedData, out var missingData))
            {
                LogGetFromCache(queries);
                return cachedData;
            }
            var data = trimmerCache.UpdateCacheData(sessionId, () => Service.GetMatrixTrimmers(sessionId, missingData));

            return Utils.Merge(cachedData, data);
        }

        /// <summary>
        /// Unlike the other getters, a full cache hit here is returned without a debug log entry.
        /// </summary>
        public MatrixTrimmer<T>[] GetMatrixTrimmers<T>(string sessionId, string[] queries) where T : TrimmerPropertiesBase
        {
            var newQueries = ReplaceActiveProgram(sessionId, queries);
            if (trimmerCache.GetCacheData(sessionId, newQueries, out MatrixTrimmer<T>[] cachedData, out var missingData))
            {
                return cachedData;
            }
            var data = trimmerCache.UpdateCacheData(sessionId, () => Service.GetMatrixTrimmers<T>(sessionId, missingData));

            return Utils.Merge(cachedData, data);
        }

        public void ModifyMatrixTrimmer(string sessionId, MatrixTrimmerDelta[] deltas) => Service.ModifyMatrixTrimmer(sessionId, deltas);

        public TrimmerMetaData[] GetTrimmerMetaData(string sessionId, string[] queries)
        {
            var newQueries = ReplaceActiveProgram(sessionId, queries);
            if (trimmerCache.GetCacheTrimmerMetaData(sessionId, newQueries, out var cachedData, out var missingData))
            {
                LogGetFromCache(queries);
                return cachedData;
            }
            var data = trimmerCache.UpdateCacheTrimmerMetaData(sessionId, () => Service.GetTrimmerMetaData(sessionId, missingData));

            return Utils.Merge(cachedData, data);
        }

        public Trimmer[] GetPrescribedTrimmers(string sessionId, string[] queries)
        {
            var newQueries = ReplaceActiveProgram(sessionId, queries);
            // Prescribed values use their own cache methods, so they stay separate from the
            // current trimmer values for the same queries.
            if (trimmerCache.GetCachePrescribedData(sessionId, newQueries, out Trimmer[] cachedData, out var missingData))
            {
                LogGetFromCache(queries);
                return cachedData;
            }
            var data = trimmerCache.UpdateCachePrescribedData(sessionId, () => Service.GetPrescribedTrimmers(sessionId, missingData));

            return Utils.Merge(cachedData, data);
        }

        public MatrixTrimmer[] GetPrescribedMatrixTrimmers(string sessionId, string[] queries)
        {
            var newQueries = ReplaceActiveProgram(sessionId, queries);
            if (trimmerCache.GetCachePrescribedData(sessionId, newQueries, out MatrixTrimmer[] cachedData, out var missingData))
            {
                LogGetFromCache(queries);
                return cachedData;
            }
            var data = trimmerCache.UpdateCachePrescribedData(sessionId, () => Service.GetPrescribedMatrixTrimmers(sessionId, missingData));

            return Utils.Merge(cachedData, data);
        }

        public Sideable<Trimmer[]> GetIncompatibleTrimmers(string sessionId) => Service.GetIncompatibleTrimmers(sessionId);

        public Sideable<MatrixTrimmer[]> GetIncompatibleMatrixTrimmers(string sessionId) => Service.GetIncompatibleMatrixTrimmers(sessionId);

        /// <summary>
        /// Rewrites queries for the session's current program. For example, if the active program's
        /// locator name is "P1", the query "A.ActiveProgram.B" becomes "A.P1.B". A null query array
        /// gives an empty array.
        /// </summary>
        private string[] ReplaceActiveProgram(string sessionId, string[] queries, [CallerMemberName] string callerMemberName = null)
        {
            if (queries == null) return Array.Empty<string>();

            var activeProgram = programManager.GetActiveProgram(sessionId);
            var activeProgramIdentifier = activeProgram.ToLocatorName();
            // The token is the enum member's name, "ActiveProgram". Contains and Replace match it
            // case-sensitively.
            var genericProgramIdentifier = nameof(ProgramSlot.ActiveProgram);
            var newQueries = new List<string>();
            foreach (var query in queries)
            {
                // A query that names the active program cannot be resolved while the program is
                // Unspecified, so it is logged at debug level and dropped. Queries without the
                // token are kept even then.
                if ((query.Contains(genericProgramIdentifier) && activeProgram == ProgramSlot.Unspecified))
                {
                    this.Log().LogMessage(nameof(TrimmerManagerCached), Level.Debug,
                        $"TrimmerManager operation '{callerMemberName}' has removed query '{query}' due to ActiveProgram==ProgramSlot.Unspecified.");
                }
                else
                {
                    // Replace changes every occurrence of the token in the query, not just the
                    // first.
                    var rewrittenQuery = query.Replace(genericProgramIdentifier, activeProgramIdentifier);
                    newQueries.Add(rewrittenQuery);
                }
            }

            return newQueries.ToArray();
        }

        /// <summary>
        /// Writes a debug entry when a read is answered entirely from the cache. The entry uses the
        /// caller's original queries, not the rewritten ones.
        /// </summary>
        private void LogGetFromCache(string[] queries, [CallerMemberName] string callerMemberName = null)
        {
            // The check means the joined query string is built only when debug logging is on.
            if (this.Log().IsDebugEnabled)
            {
                // A null array makes the lifted comparison false, so both null and empty arrays
                // are logged as "EMPTY-QUERY".
                var query = queries?.Length > 0 ? string.Join(",", queries) : "EMPTY-QUERY";
                this.Log().Debug($"TrimmerManager.{callerMemberName}: Cached values returned for query {query}");
            }
        }
    }
}
