/*
 * Turns the stored counters of one instrument into the ordered list of sessions that affect a time
 * range. The public method first checks the instrument's first counter reset, then finds an ending
 * counter near the range end and a starting counter near the range start. It fetches the counters
 * whose session incremental ids run from the starting to the ending counter, keeps the
 * past-sampled ones and converts them to sessions. A performance sensor wraps the database calls,
 * and each return path finishes it. A missing anchor counter yields an empty list rather than an
 * error.
 */
namespace Syrora.OneApp.Module.HearingFitness.Core.Sessions;

using JetBrains.Annotations;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.PerformanceMeasurement;
using Syrora.OneApp.Lib.InternalFramework;
using Storage.Contracts.Counter;
using Storage.Contracts.CounterReset;
using Counters;

[UsedImplicitly]
public class SessionsProcessor(
    ICounterRepository counterRepository,
    ICounterResetRepository counterResetRepository,
    IAppLogger<SessionsProcessor> logger,
    IPerformanceMeasurementService performanceMeasurementService
) : ISessionsProcessor
{
    private readonly ICounterRepository _counterRepository = counterRepository;
    private readonly ICounterResetRepository _counterResetRepository = counterResetRepository;
    private readonly IAppLogger<SessionsProcessor> _logger = logger;
    private readonly IPerformanceMeasurementService _performanceMeasurementService = performanceMeasurementService;

    /// <inheritdoc />
    public async Task<IReadOnlyList<SessionBase>> GetOrderedSessionsImpactingRangeAsync(string serialNumber,
        Range<DateTimeOffset> range, CancellationToken token = default
    )
    {
        var performanceSensor = _performanceMeasurementService.StartMeasurement("Tech.SessionProcessor.DatabaseOperations");
        _logger.LogOperationStarted("Started downloading counters");
        performanceSensor.RecordStep("Counter reset repository start");
        var firstReset = await _counterResetRepository.GetFirstResetFor(serialNumber);
        performanceSensor.RecordStep("Counter reset repository end");
        // A first reset dated after range.To means the whole range predates it, so an empty list
        // is returned; with no reset at all the lifted comparison is false and processing
        // continues.
        if (firstReset?.ResetDate > range.To)
        {
            _logger.LogOperationEnded("Finished downloading counters: We're before first reset");
            performanceSensor.Finish();
            return Array.Empty<SessionBase>();
        }

        var endingCounter = await GetEndingCounter(serialNumber, range, performanceSensor, token);
        if (endingCounter == null)
        {
            _logger.LogOperationEnded("Finished downloading counters: no ending counter");
            performanceSensor.Finish();
            return Array.Empty<SessionBase>();
        }

        if (await GetStartingCounter(serialNumber, range, performanceSensor, token) is not {} startingCounter)
        {
            _logger.LogOperationEnded("Finished downloading counters: no starting counter");
            performanceSensor.Finish();
            return Array.Empty<SessionBase>();
        }

        // A reset is represented as a zero-length LoneSession with id 0 at the reset date, placed
        // in front of the result.
        LoneSession? firstResetSession = null;
        if (firstReset != null)
        {
            firstResetSession = new LoneSession(0, firstReset.ResetDate, TimeSpan.Zero);
        }

        var incrementalIds = System.Collections.Generic.Extensions
            .Range(startingCounter.SessionIncrementalId.Value, endingCounter.SessionIncrementalId.Value)
            .ToArray();
        performanceSensor.RecordStep("Counter repository start");
        var rawCounters = await _counterRepository.GetSessionableBySessionIncrementalIdAscending(serialNumber, token,
            incrementalIds);
        performanceSensor.RecordStep("Counter repository end");

        _logger.LogOperationEnded("Finished downloading counters");
        performanceSensor.Finish();
        // SkipWhile drops only the leading sessions without an end, so the list begins at the
        // first ended session while later open sessions are kept.
        var sessions = rawCounters
            .OfSamplingType(SamplingType.Past)
            .ToSessions()
            .SkipWhile(x => x.SessionEnd == null);

        return firstResetSession == null
            ? sessions.ToArray()
            : sessions.Prepend(firstResetSession).ToArray();
    }

    /// <summary>
    /// Picks the counter from which the session covering range.From is built. It takes the first
    /// counter after range.From and its predecessor by incremental id; if the session built from
    /// that pair starts before range.From, the predecessor is used. Otherwise it prefers the last
    /// counter before range.From, then that predecessor, then the inside counter itself. It returns
    /// null only when no counter exists on either side of range.From, since a null inside counter
    /// also makes the predecessor null.
    /// </summary>
    private async Task<ISessionable?> GetStartingCounter(string serialNumber, Range<DateTimeOffset> range, IPerformanceSensor? performanceSensor = null, CancellationToken token = default)
    {
        performanceSensor?.RecordStep("Counter repository start");
        var counterInsideRange = await _counterRepository.GetFirstSessionableAfter(serialNumber, range.From, token);

        async Task<ISessionable?> GetPreviousCounter(ISessionable? counter)
        {
            return counter is not null
                ? await _counterRepository.GetLastSessionableBefore(serialNumber, counter.SessionIncrementalId!.Value, token)
                : null;
        }

        bool IsCounterStartingAfterRange(ISessionable? targetCounter, ISessionable? previousCounter)
        {
            if (targetCounter is null || previousCounter is null)
            {
                return false;
            }

            // Only the last session produced from the pair is examined, and only a SingularSession
            // can make the predecessor the start.
            var previousSession = new[] { previousCounter, targetCounter }.OfSamplingType(SamplingType.Past).ToSessions().Last();
            return previousSession is SingularSession session && session.SessionStart() < range.From;
        }

        var counterBeforeInsideCounter = await GetPreviousCounter(counterInsideRange);
        if (counterInsideRange is not null && IsCounterStartingAfterRange(counterInsideRange, counterBeforeInsideCounter))
        {
            performanceSensor?.RecordStep("Counter repository end");
            return counterBeforeInsideCounter;
        }

        var counterBeforeRange = await _counterRepository.GetLastSessionableBefore(serialNumber, range.From, token);
        performanceSensor?.RecordStep("Counter repository end");
        return counterBeforeRange is not null
            ? counterBeforeRange
            : counterInsideRange is not null
                ? counterBeforeInsideCounter is not null
                    ? counterBeforeInsideCounter
                    : counterInsideRange
                : null;
    }

    /// <summary>
    /// Uses the first counter after range.To, falling back to the last one before it when none
    /// follows, and keeps it only when WhichEndsAfter(range.From) accepts it; a null result makes
    /// the caller return an empty list.
    /// </summary>
    private async Task<ISessionable?> GetEndingCounter(string serialNumber, Range<DateTimeOffset> range, IPerformanceSensor? performanceSensor = null, CancellationToken token = default)
    {
        performanceSensor?.RecordStep("Counter repository start");
        var counter = await _counterRepository.GetFirstSessionableAfter(serialNumber, range.To, token) ??
               await _counterRepository.GetLastSessionableBefore(serialNumber, range.To, token);
        performanceSensor?.RecordStep("Counter repository end");
        return counter.WhichEndsAfter(range.From);
    }
}
