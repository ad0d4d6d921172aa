/*
 * Reads raw hearing-aid counters and publishes only the sessions that are not yet stored. A change
 * of session state to ActivatedStatus, once state has stayed quiet for 60 seconds, is paired with
 * the latest enable value, which comes from Start/Stop or from a five-minute timer. While enabled,
 * a read is made unless the last read finished less than four minutes earlier. Each dump is
 * trimmed against the repository's last stored session ids for its serial number, adjusted for any
 * counter reset. Non-empty dumps are logged and shared with all subscribers through one upstream
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingFitness;
using Syrora.OneApp.Lib.Storage.Contracts;
using Syrora.OneApp.Module.HearingFitness.Core.Features;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.CounterReset;
using Syrora.OneApp.Module.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using System.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using SamplingType = Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter.SamplingType;
using RawCounterSamplingType = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters.SamplingType;

namespace Syrora.OneApp.Module.HearingFitness.Core.Counters
{
    public sealed class HearingAidCountersTracker : IHearingAidCountersTracker, IHearingFitnessService
    {
        private readonly ICounterRepository _counterRepository;
        private readonly IHearingFitnessEventLogger _eventLogger;
        private readonly ICounterResetProvider _counterResetProvider;
        private readonly IObservable<RawCountersDump> _rawCounterDumpStream;

        /// <summary>
        /// Set when a read of raw counters completes and checked before the next read; it is null
        /// until the first read, so the first enabled activation always reads.
        /// </summary>
        private DateTimeOffset? _lastCountersReadTime;

        /// <summary>
        /// Holds the on/off state; ticks whose enable value is false are dropped after
        /// CombineLatest later in the pipeline, so only true values trigger reads.
        /// </summary>
        private readonly BehaviorSubject<bool> _hearingFitnessModuleSubject = new BehaviorSubject<bool>(false);


        public HearingAidCountersTracker(ISessionStateTracker sessionStateTracker,
            IHearingFitnessEventLogger eventLogger,
            ICountersManager countersManager,
            ICounterRepository counterRepository,
            ICounterResetProvider counterResetProvider, IAppLogger<HearingAidCountersTracker> logger)
        {
            // Re-emits true every five minutes while the module is enabled, so an activated
            // session is read again without a new state change; the first tick comes five minutes
            // after subscription.
            var enableInterval = Observable.Interval(TimeSpan.FromMinutes(5))
                .CombineLatest(_hearingFitnessModuleSubject)
                .Select(x => x.Second)
                .Where(x => x);

            // Because the subject's own values are merged in, Start triggers a read at once for a
            // session that is already activated, and Stop sends false, which blocks further reads.
            var enableStream = Observable.Merge(_hearingFitnessModuleSubject, enableInterval);

            _counterRepository = counterRepository;
            _eventLogger = eventLogger;
            _counterResetProvider = counterResetProvider;

            // Using publish to avoid multiple subscribers to invoke multiple reads of counters causing HH errors (io lock)
            _rawCounterDumpStream = sessionStateTracker
                .ObserveOn(RxApp.TaskpoolScheduler)
                .PairWithPrevious()
                .Where(s => s.DetectChangeTo<ActivatedStatus>())
                .Do(s => logger.Information("Hearing aids activated with states Left: {LeftConnectionStatus} Right: {RightConnectionStatus}", s.Item2?.LeftConnectionStatus, s.Item2?.RightConnectionStatus))
                .Throttle(TimeSpan.FromSeconds(60), RxApp.TaskpoolScheduler)
                .CombineLatest(enableStream)
                .Where(x => x.Second)
                .Timestamp(RxApp.TaskpoolScheduler)
                .Where(x =>
                {
                    // Gates on the time between this trigger and the end of the previous read: a
                    // read that ended three minutes earlier blocks a timer tick, while one that
                    // ended five minutes earlier lets it through.
                    if (_lastCountersReadTime != null) 
                        return x.Timestamp - _lastCountersReadTime > TimeSpan.FromMinutes(4);
                    // No read has completed yet.
                    return true;
                })
                .Select(x => x.Value)
                .SelectAsync(_ => countersManager.GetRawCounters())
                .Timestamp(RxApp.TaskpoolScheduler)
                .Do(x => _lastCountersReadTime = x.Timestamp)
                .Select(x => x.Value)
                .SelectMany(x => x)
                .SelectAsync(rawDump => TrimOldSessions(rawDump))
                .Where(x => x.Counters.Any())
                .Do(LogNewCountersRetrieved)
                .Publish()
                .AutoConnect();
        }

        /// <summary>
        /// Returns a copy of the dump that keeps only counters newer than what the repository holds
        /// for this serial number, per sampling type; all other fields are passed through
        /// unchanged.
        /// </summary>
        private async Task<RawCountersDump> TrimOldSessions(RawCountersDump rawDump,
            CancellationToken token = default)
        {
            // After a device counter reset, this points to the stored daily counter recorded
            // before the reset, which is used to rebase stored ids onto the device's restarted
            // numbering.
            var resetCounter = await _counterResetProvider.GetResetFor(rawDump, token);
            var offsetId = resetCounter?.LastDailyCounterIdBeforeReset;

            //Get last known daily session increment
            var lastKnownDailyId = await GetLastKnownIncrementalId(SamplingType.Daily);

            //Get last known monthly session increment
            var lastKnownMonthlyId = await GetLastKnownIncrementalId(SamplingType.Monthly);

            //Get last fits session increment
            var lastKnownFittingId = await GetLastKnownIncrementalId(SamplingType.Fitting);

            //Filter out counters sessions which are not newly added
            var trimmedCounters = rawDump.Counters.Where(x =>
                    (x.SamplingType != RawCounterSamplingType.Daily || x.SessionCounters >= lastKnownDailyId))
                .Where(x => x.SamplingType != RawCounterSamplingType.Monthly || x.SessionCounters > lastKnownMonthlyId)
                .Where(x =>
                    x.SamplingType != RawCounterSamplingType.LastFitting || x.SessionCounters > lastKnownFittingId);

            return new RawCountersDump(rawDump.Side, rawDump.ProductName, rawDump.FirmwareVersion,
                rawDump.SerialNumber, rawDump.CountersInfo, trimmedCounters, rawDump.ServiceVersion);

            async Task<long> GetLastKnownIncrementalId(SamplingType samplingType)
            {
                var lastKnownCounter = await _counterRepository.GetLastCounterFor(rawDump.SerialNumber,
                    samplingType, token);
                // Is -1 when nothing is stored, so every session of that type passes the filter.
                var lastKnownId = lastKnownCounter?.SessionIncrementalId ?? -1;

                // With no stored counter or no reset, the stored id is compared directly with the
                // device's session ids.
                if (lastKnownId < 0 || offsetId == null)
                    return lastKnownId;

                var counter = await _counterRepository.GetAsync(offsetId.Value);
                var previousOffset = counter?.SessionIncrementalId ?? 0;

                // Rebases after a reset: a stored id of 50 with the pre-reset counter at 40 gives
                // 10, so device sessions from 10 (daily) or above 10 (monthly, fitting) count as
                // new.
                return lastKnownId - previousOffset;
            }
        }

        /// <summary>
        /// The first subscriber connects the published stream, and later subscribers share the same
        /// reads.
        /// </summary>
        public IDisposable Subscribe(IObserver<RawCountersDump> observer) => _rawCounterDumpStream.Subscribe(observer);

        /// <summary>
        /// Sends the dump's counter info, plus one dictionary per remaining counter with its
        /// sampling type as a fixed string, to the event logger.
        /// </summary>
        private void LogNewCountersRetrieved(RawCountersDump countersDump)
        {
            var rawCountersArray = countersDump.Counters.Select(rawCounter => new Dictionary<string, object>()
                {
                    { "counter_info", rawCounter.RawData },
                    { "sessions_from_now", rawCounter.SessionsFromNow },
                    { "sampling_type", ToSamplingTypeString(rawCounter.SamplingType) }
                })
                .ToArray();
            _eventLogger.LogNewCountersRetrieved(countersDump.CountersInfo.RawData, rawCountersArray,
                countersDump.ServiceVersion, countersDump.Side);
        }

        /// <summary>
        /// Only the three known sampling types map to strings; any other value throws inside the
        /// pipeline's logging step.
        /// </summary>
        private static string ToSamplingTypeString(RawCounterSamplingType samplingType)
        {
            var samplingTypeString = samplingType switch
            {
                RawCounterSamplingType.Daily => "daily_session_sampling",
                RawCounterSamplingType.Monthly => "monthly_session_sampling",
                RawCounterSamplingType.LastFitting => "last_fitting_session",
                _ => throw new ArgumentOutOfRangeException($"Sampling type not supported {samplingType}"),
            };
            return samplingTypeString;
        }

        /// <summary>
        /// Until this is called, the subject holds false and no counters are read.
        /// </summary>
        public void Start()
        {
            _hearingFitnessModuleSubject.OnNext(true);
        }

        /// <summary>
        /// Blocks new reads; a read already in progress still completes and is published.
        /// </summary>
        public void Stop()
        {
            _hearingFitnessModuleSubject.OnNext(false);
        }
    }

}
