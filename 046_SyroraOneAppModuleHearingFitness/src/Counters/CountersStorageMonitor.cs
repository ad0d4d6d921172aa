/*
 * Turns each counter dump reported by the hearing aid counters tracker into stored counter
 * records, once Start subscribes. Each dump goes through one reactive chain. A reset lookup
 * supplies an optional offset counter, and raw counters become storage models. The sampling
 * counter with the highest session id is marked open. The batch is checked against the last stored
 * sampling counter. Each record then gets its previous session's end and a fitting-interruption
 * flag, and the result is split into new and updated sets for WriteToStorage.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.InternalFramework.Numbers;
using Syrora.OneApp.Module.HearingFitness.Core.Services;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;
using SamplingType = Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter.SamplingType;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.CounterReset;
using System.Reactive.Linq;

namespace Syrora.OneApp.Module.HearingFitness.Core.Counters
{
    internal sealed partial class CountersStorageMonitor(IAppLogger<CountersStorageMonitor> logger,
                                                 Storage.Contracts.Counter.ICounterRepository counterRepository,
                                                 IHearingAidCountersTracker countersTracker,
                                                 ICounterResetProvider counterResetProvider,
                                                 ICountersStoredTracker counterStorageTracker,
                                                 ICountersSynchronizationDateProvider synchronizationDateProvider,
                                                 IDateTimeProvider dateTimeProvider) : IAppReadyService, IDisposable
    {
        /// <summary>
        /// Stays null until Start runs, so Dispose before Start does nothing.
        /// </summary>
        private IDisposable? _subscription;

        public void Start()
        {
            // Each anonymous object carries the offset counter and fitting timestamp forward,
            // because later steps need them next to the transformed counters.
            _subscription = countersTracker
                .SelectAsync(async x => new { Dump = x, OffsetCounter = await GetOffsetCounterForDump(x) })
                .Select(x => new {
                    Counters = TransformToStorageModels(x.Dump, x.OffsetCounter),
                    OffsetCounter = x.OffsetCounter,
                    FittingTimeStamp = x.Dump.CountersInfo.FittingTimestamp
                })
                .Select(x => new {
                    OpenSession = MarkOpenCounter(x.Counters),
                    OffsetCounter = x.OffsetCounter,
                    FittingTimeStamp = x.FittingTimeStamp
                })
                .SelectAsync(async x => new {
                    logValues = await TransformUpdatedCounters(x.OpenSession.Counters, x.OpenSession.OpenCounterIncrementalId, x.OffsetCounter),
                    OffsetCounter = x.OffsetCounter,
                    FittingTimeStamp = x.FittingTimeStamp
                })
                .SelectAsync(async x => await SetupCounters(x.logValues, x.OffsetCounter, x.FittingTimeStamp))
                .DoAsync(x => WriteToStorage(x.New, x.Updated))
                .Subscribe();
        }

        public void Dispose()
        {
            _subscription?.Dispose();
        }

        /// <summary>
        /// Every storage model gets the dump's serial number, so all counters of one batch share
        /// it. The Select is lazy and runs when MarkOpenCounter materializes it.
        /// </summary>
        private IEnumerable<Storage.Contracts.Counter.Counter> TransformToStorageModels(RawCountersDump rawDump, Storage.Contracts.Counter.Counter? counterOffset) => rawDump.Counters.Select(x => x.ToStorageModel(rawDump.SerialNumber, dateTimeProvider, counterOffset));

        private async Task<Storage.Contracts.Counter.Counter?> GetOffsetCounterForDump(RawCountersDump rawDump)
        {
            // Without a reset, or without a last daily counter id before it, the offset is null
            // and session ids stay unshifted.
            var reset = await counterResetProvider.GetResetFor(rawDump);
            return reset?.LastDailyCounterIdBeforeReset is { } lastDailyCounterIdBeforeReset
                ? await counterRepository.GetAsync(lastDailyCounterIdBeforeReset)
                : null;
        }

        private (IEnumerable<Storage.Contracts.Counter.Counter> Counters, long? OpenCounterIncrementalId) MarkOpenCounter(IEnumerable<Storage.Contracts.Counter.Counter> counters)
        {
            // Materialized once so the lazy conversion is not rerun for each pass below.
            var scratch = counters.ToList();
            var openSessionCounter = scratch.Where(x => x.SamplingType == SamplingType.SamplingCounter).MaxBy(x => x.SessionIncrementalId);

            if (openSessionCounter is not null)
            {
                // The open counter is matched by Id, removed and appended at the end in its AsOpen
                // form. Its session id is returned so the stored match can be compared against it.
                return (scratch.Where(x => x.Id != openSessionCounter.Id).Append(openSessionCounter.AsOpen()), openSessionCounter.SessionIncrementalId);
            }

            return (scratch, null);
        }

        private async Task<(IEnumerable<Storage.Contracts.Counter.Counter> New, IEnumerable<Storage.Contracts.Counter.Counter> Updated)> TransformUpdatedCounters(IEnumerable<Storage.Contracts.Counter.Counter> counters, long? openCounterIncrementalId, Storage.Contracts.Counter.Counter? offsetCounter, CancellationToken token = default)
        {
            var countersList = counters.ToList();
            var earlyExitResult = (Counters: countersList, Updated: Enumerable.Empty<Storage.Contracts.Counter.Counter>());
            var serialNumber = countersList.FirstOrDefault()?.SerialNumber;
            
            // An empty batch has no serial number; everything is then treated as new with no
            // updates.
            if (serialNumber == null) 
                return earlyExitResult;
            
            var lastCounter = await counterRepository.GetLastCounterFor(serialNumber, SamplingType.SamplingCounter, token);
            if (lastCounter == null) 
                return earlyExitResult;

            // Stored ids include the offset and dump ids do not. For example, a stored id of 45
            // with an offset session id of 40 gives a raw id of 5, which is looked up in the
            // batch.
            var rawId = lastCounter.SessionIncrementalId - (offsetCounter?.SessionIncrementalId ?? 0);
            var matchingCounter = countersList.Find(x => x.SamplingType == SamplingType.SamplingCounter &&
                                                         x.SessionIncrementalId == rawId);

            // When no counter in the batch matches, the stored counter is re-emitted as an update
            // of itself with true and no offset, and the whole batch stays new.
            if (matchingCounter == null)
                return (countersList, new List<Storage.Contracts.Counter.Counter> { lastCounter.AsUpdateOf(lastCounter, true, null) });

            // The second argument is false only when the match is the counter marked open.
            var updatedCounter = matchingCounter.AsUpdateOf(lastCounter, rawId != openCounterIncrementalId, offsetCounter);
            if (offsetCounter != null)
                updatedCounter = updatedCounter.AddOffset(offsetCounter);
            // The match leaves the new set, so one counter is never both inserted and updated.
            return (countersList.Where(x => x.Id != matchingCounter.Id), new List<Storage.Contracts.Counter.Counter> { updatedCounter });
        }

        private async Task<(IEnumerable<Storage.Contracts.Counter.Counter> New, IEnumerable<Storage.Contracts.Counter.Counter> Updated)> SetupCounters((IEnumerable<Storage.Contracts.Counter.Counter> New, IEnumerable<Storage.Contracts.Counter.Counter> Updated) countersTuple, Storage.Contracts.Counter.Counter? offsetCounter, HiTimeStamp? fittingTimeStamp)
        {
            var updated = countersTuple.Updated.Select(x => x.Id);
            // Only new counters get the offset here; updated ones already received it in
            // TransformUpdatedCounters.
            var counters = countersTuple.New.Select(counter => offsetCounter == null ? counter : counter.AddOffset(offsetCounter)).Concat(countersTuple.Updated).ToList();
            var modifiedCounters = new List<Storage.Contracts.Counter.Counter>();

            foreach (var counter in counters)
            {
                // The previous session (sid - 1) is looked for in this batch first and read from
                // the repository only when absent. Both use offset-adjusted ids.
                Storage.Contracts.Counter.Counter? sessionEnd = counter.SessionIncrementalId is { } sid
                    ? counters.Find(x => x.SessionIncrementalId == sid - 1 && x.SerialNumber == counter.SerialNumber && x.SamplingType == SamplingType.SamplingCounter) ??
                      (await counterRepository.GetCountersBySessionIncrementalIdAscending(counter.SerialNumber, SamplingType.SamplingCounter, CancellationToken.None, [sid - 1])).FirstOrDefault()
                    : null;

                var counterWithNativeSessionEnd = sessionEnd == null ? counter : counter.WithNativeSessionEnd(sessionEnd);
                var markedCounter = MarkAsInterruptedByFittingSessionIfNeeded(counterWithNativeSessionEnd, sessionEnd, fittingTimeStamp);
                modifiedCounters.Add(markedCounter);
            }
            
            // The split is by Id membership in the original updated set, so records keep their
            // new-or-updated role after being modified.
            var New = modifiedCounters.Where(x => !updated.Contains(x.Id));
            var Updated = modifiedCounters.Where(x => updated.Contains(x.Id));
            return (New, Updated);
        }

        private Storage.Contracts.Counter.Counter MarkAsInterruptedByFittingSessionIfNeeded(Storage.Contracts.Counter.Counter counter, Storage.Contracts.Counter.Counter? previousCounter, HiTimeStamp? fittingTimeStamp)
        {
            // All three inputs must exist: a fitting timestamp, a native session end and a time
            // difference to the previous counter. Otherwise the counter is returned unchanged.
            if (fittingTimeStamp is not null && 
                counter.NativeSessionEnd is {} nativeSessionEnd &&
                previousCounter?.CalculateTimeDifference(counter) is { } timeDifference)
            {
                // The window runs from the session end minus both time-difference parts and the
                // read error, to the session end plus the read error. For example, a end at 10:00
                // with parts of 2 and 3 minutes and a 1-minute error gives 9:54 to 10:01.
                var lateArrival = nativeSessionEnd - timeDifference.Item2 - timeDifference.Item1 - counter.MaxReadTimeError;
                var earlyArrival = nativeSessionEnd + counter.MaxReadTimeError;
                return fittingTimeStamp.DateTimeOffset.IsBetween(lateArrival, earlyArrival) ? counter with { InterruptedByFittingSession = true } : counter;   
            }

            return counter;
        }
    }
}
