/*
 * Caches trimmer data per fitting session in a TrimmerManagerData object that the session's cache
 * storage hands out, with separate dictionaries for trimmers, prescribed trimmers, matrix
 * trimmers, prescribed matrix trimmers, trimmer metadata and query results. Every cache read and
 * write runs inside dataStorage.Lock(fittingSessionId), and the lock is released when the using
 * block ends. Path reads go through the private GetCacheData helper, which returns the hits, the
 * missing paths and whether nothing was missing. Callers can then fetch what was missing and store
 * it through the matching Update method, which runs their factory while the lock is still held.
 * Invalidate overloads clear the whole session, chosen sides or chosen paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache;

/// <summary>
/// Provides cache data access for trimmer manager data.
/// </summary>
[Export(typeof(ITrimmerManagerCacheDataAccessor), typeof(IApplicationCacheDataAccessor), IsSingleton = true)]
internal sealed class TrimmerManagerCacheDataAccessor : ITrimmerManagerCacheDataAccessor, ILoggable
{
    #region fields

    /// <summary>
    /// Used by every LogData overload: the first placeholder takes the message prefix, the second
    /// one path.
    /// </summary>
    private const string LogFormattedMessage = "{0} {1}";

    /// <summary>
    /// Shared storage; each method reaches the session's cache only through its
    /// Lock(fittingSessionId).
    /// </summary>
    private readonly IApplicationCacheDataStorage dataStorage;

    #endregion

    #region constructors

    /// <summary>
    /// The logger is optional, so Logging stays null when none is injected.
    /// </summary>
    [ImportingConstructor]
    public TrimmerManagerCacheDataAccessor(IApplicationCacheDataStorage dataStorage,
                                           [Instance(IsOptional = true)] ILogging<TrimmerManagerCacheDataAccessor> logging = null)
    {
        Logging = logging;
        this.dataStorage = dataStorage;
    }

    #endregion

    #region properties

    /// <inheritdoc />
    public ILogging Logging { get; }

    #endregion

    #region ITrimmerManagerCacheDataAccessor

    /// <inheritdoc />
    public void Invalidate(string fittingSessionId)
    {
        using (var lockInfo = dataStorage.Lock(fittingSessionId))
        {
            // Calls the parameterless Clear on the session's TrimmerManagerData, and logs while
            // still inside the lock.
            lockInfo.Cache.Get<TrimmerManagerData>().Clear();

            this.Log().Info("Invalidate: {0}", fittingSessionId);
        }
    }

    /// <inheritdoc />
    public void Invalidate(string fittingSessionId, StrictSide[] sides)
    {
        using (var lockInfo = dataStorage.Lock(fittingSessionId))
        {
            // Clear receives sides even when it is null; the loop below skips logging for null,
            // but how Clear treats null is left to TrimmerManagerData.
            lockInfo.Cache.Get<TrimmerManagerData>().Clear(sides);

            if (sides != null)
            {
                foreach (var side in sides)
                {
                    this.Log().Info("Invalidate: {0} {1}", fittingSessionId, side);
                }
            }
        }
    }

    /// <inheritdoc />
    public bool GetCacheData(string fittingSessionId, string[] path, out Trimmer[] cachedData, out string[] missingPath)
    {
        // A null path counts as a full hit: it returns true with both outputs null, without taking
        // the lock, so callers must accept a null cachedData.
        if (path == null)
        {
            cachedData = null;
            missingPath = null;
            return true;
        }

        using (var lockInfo = dataStorage.Lock(fittingSessionId))
        {
            // The result is true only when every requested path was found in the Trimmer
            // dictionary.
            var result = GetCacheData(lockInfo.Cache.Get<TrimmerManagerData>().Trimmer, path, out cachedData, out missingPath);

            LogData("Missed (Trimmer):", missingPath);

            return result;
        }
    }

    /// <inheritdoc />
    public Trimmer[] UpdateCacheData(string fittingSessionId, Func<Trimmer[]> newDataFactory)
    {
        using (var lockInfo = dataStorage.Lock(fittingSessionId))
        {
            // The factory runs while the session lock is held, so any slow work it does keeps the
            // lock held for that long.
            var newData = newDataFactory();

            // A null or empty result stores and logs nothing; the factory's result, null included,
            // is returned unchanged.
            if (newData != null && newData.Any())
            {
                var managerData = lockInfo.Cache.Get<TrimmerManagerData>();

                foreach (var data in newData)
                {
                    // Entries are keyed by the item's Path, so an existing entry is overwritten,
                    // and if newData holds the same path twice the later item wins.
                    managerData.Trimmer[data.Path] = data;
                }

                LogData("Added (Trimmer):", newData);
            }

            return newData;
        }
    }

    /// <inheritdoc />
    public bool GetCachePrescribedData(string fittingSessionId, string[] path, out Trimmer[] cachedData, out string[] missingPath)
    {
        if (path == null)
        {
            cachedData = null;
            missingPath = null;
            return true;
        }

        using (var lockInfo = dataStorage.Lock(fittingSessionId))
        {
            // Looks paths up in PrescribedTrimmer, a dictionary kept apart from Trimmer, so one
            // path can hold both a plain and a prescribed entry.
            var result = GetCacheData(lockInfo.Cache.Get<TrimmerManagerData>().PrescribedTrimmer, path, out cachedData, out missingPath);

            LogData("Missed (Prescribed Trimmer):", missingPath);

            return result;
        }
    }

    /// <inheritdoc />
    public Trimmer[] UpdateCachePrescribedData(string fittingSessionId, Func<Trimmer[]> newDataFactory)
    {
        using (var lockInfo = dataStorage.Lock(fittingSessionId))
        {
            var newData = newDataFactory();

            if (newData != null && newData.Any())
            {
                var managerData = lockInfo.Cache.Get<TrimmerManagerData>();

                foreach (var data in newData)
                {
                    managerData.PrescribedTrimmer[data.Path] = data;
                }

                LogData("Added (Prescribed Trimmer):", newData);
            }

            return newData;
        }
    }

    /// <inheritdoc />
    public bool GetCacheData(string fittingSessionId, string[] path, out MatrixTrimmer[] cachedData, out string[] missingPath)
    {
        if (path == null)
        {
            cachedData = null;
            missingPath = null;
            return true;
        }

        using (var lockInfo = dataStorage.Lock(fittingSessionId))
        {
            var result = GetCacheData(lockInfo.Cache.Get<TrimmerManagerData>().MatrixTrimmer, path, out cachedData, out missingPath);

            LogData("Missed (MatrixTrimmer):", missingPath);

            return result;
        }
    }

    /// <inheritdoc />
    public bool GetCacheData<T>(string fittingSessionId, string[] path, out MatrixTrimmer<T>[] cachedData, out string[] missingPath)
        where T : TrimmerPropertiesBase
    {
        if (path == null)
        {
            cachedData = null;
            missingPath = null;
            return true;
        }

        using (var lockInfo = dataStorage.Lock(fittingSessionId))
        {
            // Reads the same MatrixTrimmer dictionary as the non-generic overload, so entries
            // stored by either UpdateCacheData overload are found here.
            var result = GetCacheData(lockInfo.Cache.Get<TrimmerManagerData>().MatrixTrimmer, path, out var data, out missingPath);

            // Applies the MatrixTrimmer<T> conversion to each hit; missing paths add no element,
            // so cachedData holds only the found items.
            cachedData = Array.ConvertAll(data, item => (MatrixTrimmer<T>)item);

            LogData("Missed (MatrixTrimmer<T>):", missingPath);

            return result;
        }
    }

    /// <inheritdoc />
    public MatrixTrimmer[] UpdateCacheData(string fittingSessionId, Func<MatrixTrimmer[]> newDataFactory)
    {
        using (var lockInfo = dataStorage.Lock(fittingSessionId))
        {
            var newData = newDataFactory();

            if (newData != null && newData.Any())
            {
                var managerData = lockInfo.Cache.Get<TrimmerManagerData>();

                foreach (var data in newData)
                {
                    // The generic UpdateCacheData<T> writes into this same dictionary, so both
                    // overloads share keys and overwrite each other's entries.
                    managerData.MatrixTrimmer[data.Path] = data;
                }

                LogData("Added (MatrixTrimmer):", newData);
            }

            return newData;
        }
    }

    /// <inheritdoc />
    public MatrixTrimmer<T>[] UpdateCacheData<T>(string fittingSessionId, Func<MatrixTrimmer<T>[]> newDataFactory) where T : TrimmerPropertiesBase
    {
        using (var lockInfo = dataStorage.Lock(fittingSessionId))
        {
            var newData = newDataFactory();

            if (newData != null && newData.Any())
            {
                var managerData = lockInfo.Cache.Get<TrimmerManagerData>();

                foreach (var data in newData)
                {
                    // Stored in the non-generic MatrixTrimmer dictionary under the item's Path,
                    // where GetCacheData<T> converts entries back on read.
                    managerData.MatrixTrimmer[data.Path] = data;
                }

                LogData("Added (MatrixTrimmer):", newData);
            }

            return newData;
        }
    }

    /// <inheritdoc />
    public bool GetCachePrescribedData(string fittingSessionId, string[] path, out MatrixTrimmer[] cachedData, out string[] missingPath)
    {
        if (path == null)
        {
            cachedData = null;
            missingPath = null;
            return true;
        }

        using (var lockInfo = dataStorage.Lock(fittingSessionId))
        {
            var result = GetCacheData(lockInfo.Cache.Get<TrimmerManagerData>().PrescribedMatrixTrimmer, path, out cachedData, out missingPath);

            LogData("Missed (Prescribed MatrixTrimmer):", missingPath);

            return result;
        }
    }

    /// <inheritdoc />
    public MatrixTrimmer[] UpdateCachePrescribedData(string fittingSessionId, Func<MatrixTrimmer[]> newDataFactory)
    {
        using (var lockInfo = dataStorage.Lock(fittingSessionId))
        {
            var newData = newDataFactory();

            if (newData != null && newData.Any())
            {
                var managerData = lockInfo.Cache.Get<TrimmerManagerData>();

                foreach (var data in newData)
                {
                    managerData.PrescribedMatrixTrimmer[data.Path] = data;
                }

                LogData("Added (Prescribed MatrixTrimmer):", newData);
            }

            return newData;
        }
    }

    /// <inheritdoc />
    public bool GetCacheTrimmerMetaData(string fittingSessionId, string[] path, out TrimmerMetaData[] cachedData, out string[] missingPath)
    {
        if (path == null)
        {
            cachedData = null;
            missingPath = null;
            return true;
        }

        using (var lockInfo = dataStorage.Lock(fittingSessionId))
        {
            var result = GetCacheData(lockInfo.Cache.Get<TrimmerManagerData>().TrimmerMetaData, path, out cachedData, out missingPath);

            LogData("Missed (TrimmerMetaData):", missingPath);

            return result;
        }
    }

    /// <inheritdoc />
    public TrimmerMetaData[] UpdateCacheTrimmerMetaData(string fittingSessionId, Func<TrimmerMetaData[]> newDataFactory)
    {
        using (var lockInfo = dataStorage.Lock(fittingSessionId))
        {
            var newData = newDataFactory();

            if (newData != null && newData.Any())
            {
                var managerData = lockInfo.Cache.Get<TrimmerManagerData>();

                foreach (var data in newData)
                {
                    managerData.TrimmerMetaData[data.Path] = data;
                }

                LogData("Added (TrimmerMetaData):", newData);
            }

            return newData;
        }
    }

    /// <inheritdoc />
    public bool GetCacheQueryData(string fittingSessionId, string query, out string[] cachedData)
    {
        // The preset makes a null query return true with an empty array, unlike the path-based
        // getters, which return null outputs.
        cachedData = Array.Empty<string>();

        if (query == null)
        {
            return true;
        }

        using (var lockInfo = dataStorage.Lock(fittingSessionId))
        {
            // On a miss TryGetValue replaces the empty preset with null and returns false. A query
            // stored with a null result returns true with null.
            return lockInfo.Cache.Get<TrimmerManagerData>().QueryTrimmerPaths.TryGetValue(query, out cachedData);
        }
    }

    /// <inheritdoc />
    public string[] UpdateCacheQueryData(string fittingSessionId, string query, Func<string[]> newDataFactory)
    {
        // A null query returns null without calling the factory or taking the lock.
        if (query == null)
        {
            return null;
        }

        using (var lockInfo = dataStorage.Lock(fittingSessionId))
        {
            var newData = newDataFactory();

            // Stored unconditionally, even when the result is null or empty. A later
            // GetCacheQueryData for this query then reports a hit, unlike the path-based Update
            // methods, which skip empty results.
            lockInfo.Cache.Get<TrimmerManagerData>().QueryTrimmerPaths[query] = newData;

            return newData;
        }
    }

    /// <inheritdoc />
    public void Invalidate(string fittingSessionId, ReprescriptionCases represcriptionCases)
    {
        // Without represcription cases, the whole session's trimmer data is cleared.
        if (represcriptionCases == null)
        {
            Invalidate(fittingSessionId);

            return;
        }

        // The set removes repeated sides, so a side covered by two represcriptions is cleared and
        // logged only once. This overload takes no lock itself; the delegated Invalidate does.
        var sides = new HashSet<StrictSide>();

        foreach (var represcription in represcriptionCases.Represcriptions)
        {
            sides.UnionWith(represcription.Programs.StrictSides());
        }

        Invalidate(fittingSessionId, sides.ToArray());
    }

    /// <inheritdoc />
    public void Invalidate(string fittingSessionId, string[] path)
    {
        // A null path clears and logs nothing.
        if (path == null)
        {
            return;
        }

        using (var lockInfo = dataStorage.Lock(fittingSessionId))
        {
            lockInfo.Cache.Get<TrimmerManagerData>().Clear(path);
        }

        // Logged after the lock is released. Each requested path is logged as removed, whether or
        // not it was cached.
        LogData("Removed:", path);
    }

    #endregion



    /// <summary>
    /// Keeps the order of path. For example, with path {"a","b","c"} and only "b" cached,
    /// cachedData holds b's item, missingPath is {"a","c"}, and the result is false. An empty path
    /// yields two empty arrays and true. A path repeated in the input is added to the output once
    /// per occurrence.
    /// </summary>
    private static bool GetCacheData<T>(IReadOnlyDictionary<string, T> trimmers, string[] path, out T[] cachedData, out string[] missingPath)
    {
        var allDataAvailable = true;
        var foundData = new List<T>();
        var missedPath = new List<string>();

        foreach (var item in path)
        {
            if (trimmers.TryGetValue(item, out var trimmer))
            {
                foundData.Add(trimmer);
            }
            else
            {
                missedPath.Add(item);
                allDataAvailable = false;
            }
        }

        cachedData = foundData.ToArray();
        missingPath = missedPath.ToArray();

        return allDataAvailable;
    }

    private void LogData(string message, string[] missingPath)
    {
        // Checking IsInfoEnabled first skips the loop entirely when Info logging is off. This
        // overload serves both missed paths and removed paths.
        if (this.Log().IsInfoEnabled && missingPath != null)
        {
            foreach (var item in missingPath)
            {
                this.Log().Info(LogFormattedMessage, message, item);
            }
        }
    }

    /// <summary>
    /// Writes one Info line per trimmer, using its Path rather than the whole object.
    /// </summary>
    private void LogData(string message, Trimmer[] data)
    {
        if (!this.Log().IsInfoEnabled)
        {
            return;
        }

        if (data != null)
        {
            foreach (var item in data)
            {
                this.Log().Info(LogFormattedMessage, message, item.Path);
            }
        }
    }

    /// <summary>
    /// Also receives the MatrixTrimmer&lt;T&gt; arrays passed from UpdateCacheData&lt;T&gt;,
    /// logging each item's Path.
    /// </summary>
    private void LogData(string message, MatrixTrimmer[] data)
    {
        if (!this.Log().IsInfoEnabled)
        {
            return;
        }

        if (data != null)
        {
            foreach (var item in data)
            {
                this.Log().Info(LogFormattedMessage, message, item.Path);
            }
        }
    }

    /// <summary>
    /// Same pattern for metadata: it returns early when Info is off, skips a null array, and logs
    /// each item's Path.
    /// </summary>
    private void LogData(string message, TrimmerMetaData[] data)
    {
        if (!this.Log().IsInfoEnabled)
        {
            return;
        }

        if (data != null)
        {
            foreach (var item in data)
            {
                this.Log().Info(LogFormattedMessage, message, item.Path);
            }
        }
    }
}
