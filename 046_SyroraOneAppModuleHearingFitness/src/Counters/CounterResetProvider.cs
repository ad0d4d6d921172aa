/*
 * Finds or creates the CounterReset record for a device's current clear point. Requests are keyed
 * by serial number and last-cleared timestamp and answered from an in-memory cache first, then
 * from the reset repository; only when both miss is a new reset built from the latest daily,
 * monthly and weekly counters, inserted and cached.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;
using SamplingType = Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter.SamplingType;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.CounterReset;

namespace Syrora.OneApp.Module.HearingFitness.Core.Counters;

public class CounterResetProvider : ICounterResetProvider
{
    private readonly ICounterRepository _counterRepository;
    private readonly ICounterResetRepository _counterResetRepository;
    /// <summary>
    /// Entries are never removed here, so a known key is served without touching either repository.
    /// </summary>
    private readonly ConcurrentDictionary<(string SerialNumber, DateTimeOffset SessionId), CounterReset> _cache = new();

    public CounterResetProvider(
        ICounterRepository counterRepository,
        ICounterResetRepository counterResetRepository)
    {
        _counterRepository = counterRepository;
        _counterResetRepository = counterResetRepository;
    }

    public async Task<CounterReset?> GetResetFor(RawCountersDump rawDump, CancellationToken token = default)
    {
        // Dumps with no last-cleared timestamp all use the Unix epoch, so they share one reset per
        // serial number.
        var lastReset = rawDump.CountersInfo.LastClearedTimestamp is { } lastCleared ? (DateTimeOffset)lastCleared : DateTimeOffset.UnixEpoch;
        var key = (rawDump.SerialNumber, lastReset);

        if (_cache.ContainsKey(key))
        {
            return _cache.GetValueOrDefault(key);
        }

        token.ThrowIfCancellationRequested();
        var existingReset = await _counterResetRepository.GetResetFor(rawDump.SerialNumber, lastReset);

        if (existingReset != null)
        {
            // GetOrAdd hands back whatever is already cached for the key if another call stored it
            // first.
            return _cache.GetOrAdd(key, existingReset);
        }

        token.ThrowIfCancellationRequested();
        var lastKnownDailySession = await _counterRepository.GetLastCounterFor(rawDump.SerialNumber, SamplingType.Daily, token);

        token.ThrowIfCancellationRequested();
        var lastKnownMonthlySession = await _counterRepository.GetLastCounterFor(rawDump.SerialNumber, SamplingType.Monthly, token);

        token.ThrowIfCancellationRequested();
        var lastKnownWeeklySession = await _counterRepository.GetLastCounterFor(rawDump.SerialNumber, SamplingType.Weekly, token);

        // A sampling type with no stored counter leaves its id null.
        var newReset = new CounterReset(
            Guid.NewGuid(),
            rawDump.SerialNumber,
            lastReset,
            lastKnownDailySession?.Id,
            lastKnownMonthlySession?.Id,
            lastKnownWeeklySession?.Id);

        // Cancellation is checked before each awaited step, so a request cancelled before this
        // point inserts nothing.
        token.ThrowIfCancellationRequested();
        await _counterResetRepository.InsertAsync(newReset);

        return _cache.GetOrAdd(key, newReset);
    }
}
