/*
 * Returns raw core dump data from the hearing instruments, fetching only dumps newer than those
 * the caller says it has already read. Calls are serialized by a semaphore. First the ids on each
 * device are read through IGetCoreDumpIdsCommand and filtered against the caller's last read ids.
 * They are then matched against a cache keyed by serial number, and only instruments whose cache
 * is stale are fetched with IGetCoreDumpsCommand. Fresh results replace their cache entries and
 * are returned together with the cached ones.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.CoreDumps;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.CoreDumps.Command;
using System.Collections.Concurrent;
using System.Reactive;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.CoreDumps;

internal sealed class CoreDumpsProvider(IHiCommandExecutor commandExecutor, IAppLogger<CoreDumpsProvider> logger) : ICoreDumpsProvider
{
    /// <summary>
    /// Holds the last fetched data per serial number; an entry is reused when its highest core dump
    /// id equals the highest id still wanted for that instrument.
    /// </summary>
    private readonly ConcurrentDictionary<string, RawCoreDumpsData> _rawCoreDumpsCache = new();
    private readonly SemaphoreSlim _semaphoreGetCoreDumpsData = new(1);

    public async Task<IEnumerable<RawCoreDumpsData>> GetCoreDumpsDataAsync(GetCoreDumpsDataParameter getCoreDumpsDataParameter)
    {
        // Released in finally, so a command that throws cannot leave later calls waiting.
        await _semaphoreGetCoreDumpsData.WaitAsync();
        try
        {
            logger.LogOperationStarted(caller: nameof(GetCoreDumpsDataAsync));

            CommandResult<IDictionary<string, IEnumerable<int>>> coreDumpIdsOnDeviceResult = await commandExecutor.ExecuteAsync<IGetCoreDumpIdsCommand, Unit,IDictionary<string, IEnumerable<int>>>(Unit.Default);
            if (coreDumpIdsOnDeviceResult is not { ResultType: ResultType.Success, Result: not null })
            {
                logger.LogOperationFailed(coreDumpIdsOnDeviceResult.Exception?.ToString() ?? "Executing command result is null", caller: nameof(GetCoreDumpsDataAsync));
                return new List<RawCoreDumpsData>();
            }

            Dictionary<string, IEnumerable<int>> coreDumpsToGet = ExtractCoreDumpsToGet(getCoreDumpsDataParameter, coreDumpIdsOnDeviceResult.Result);

            // ExtractCoreDumpsToGet drops empty lists, so this is true exactly when nothing new
            // exists, including when no instrument reported ids.
            if (coreDumpsToGet.All(coreDumpWithSerialNumber => !coreDumpWithSerialNumber.Value.Any()))
            {
                logger.LogOperationEnded(caller: nameof(GetCoreDumpsDataAsync));
                return new List<RawCoreDumpsData>();
            }

            // Example: if ids 5 and 6 are wanted for a serial number and its cache entry's highest
            // id is 6, the entry is reused; if the entry tops out at 5, the instrument is fetched
            // again.
            List<RawCoreDumpsData> cachedData = coreDumpsToGet
                .Select(x => (Id: x.Value.Max(), Cache: _rawCoreDumpsCache.GetValueOrDefault(x.Key)))
                .Where(x => x.Id == x.Cache?.CoreDumps.Max(p => p.Id))
                .Select(x => x.Cache)
                .WithValue()
                .ToList();

            // Now if something has been cached the id will be removed
            coreDumpsToGet = coreDumpsToGet
                .Where(x => cachedData.TrueForAll(cache => cache.SerialNumber != x.Key))
                .ToDictionary();

            if (coreDumpsToGet.Count <= 0)
            {
                return cachedData;
            }

            CommandResult<IEnumerable<RawCoreDumpsData>> coreDumpsOnDeviceResult = await commandExecutor.ExecuteAsync<IGetCoreDumpsCommand, IDictionary<string, IEnumerable<int>>, IEnumerable<RawCoreDumpsData>>(coreDumpsToGet);
            if (coreDumpsOnDeviceResult is not { ResultType: ResultType.Success, Result: not null })
            {
                logger.LogOperationFailed(coreDumpsOnDeviceResult.Exception?.ToString() ?? "Executing command result is null", caller: nameof(GetCoreDumpsDataAsync));
                // Cached data for the other instruments is still returned when the fetch fails.
                return cachedData;
            }

            logger.LogOperationEnded(caller: nameof(GetCoreDumpsDataAsync));

            UpdateCoreDumpsCache(coreDumpsOnDeviceResult.Result);
            return coreDumpsOnDeviceResult.Result.Concat(cachedData);
        }
        finally
        {
            _semaphoreGetCoreDumpsData.Release();
        }
    }

    private void UpdateCoreDumpsCache(IEnumerable<RawCoreDumpsData> coreDumpDatas)
    {
        foreach (RawCoreDumpsData coreDumpData in coreDumpDatas)
        {
            _rawCoreDumpsCache.AddOrUpdate(coreDumpData.SerialNumber, _ => coreDumpData, (_, _) => coreDumpData);
        }
    }

    private static Dictionary<string, IEnumerable<int>> ExtractCoreDumpsToGet(GetCoreDumpsDataParameter getCoreDumpsDataParameter, IDictionary<string, IEnumerable<int>> coreDumpIdsOnDeviceResult)
    {
        Dictionary<string, IEnumerable<int>> coreDumpsToGet = new();

        foreach (KeyValuePair<string, IEnumerable<int>> coreDumpsForHi in coreDumpIdsOnDeviceResult)
        {
            // Takes the highest id the caller has read for this serial number, or -1 when there is
            // none, so every non-negative id qualifies. Example: read ids 2 and 4 with device ids
            // 3, 4 and 5 leaves only 5.
            int latestUploadedDumpIdForHearingInstrument = getCoreDumpsDataParameter.LastReadCoreDumps?
                .OrderByDescending(coreDump => coreDump.CoreDumpId)
                .FirstOrDefault(dump => dump.SerialNumber == coreDumpsForHi.Key)?.CoreDumpId ?? -1;

            List<int> coreDumpsForHiToAdd = coreDumpsForHi.Value
                .Where(value => value > latestUploadedDumpIdForHearingInstrument)
                .ToList();

            if (coreDumpsForHiToAdd.Any())
            {
                coreDumpsToGet.Add(coreDumpsForHi.Key, coreDumpsForHiToAdd);
            }
        }

        return coreDumpsToGet;
    }
}
