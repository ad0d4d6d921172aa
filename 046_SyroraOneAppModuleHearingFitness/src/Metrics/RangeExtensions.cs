/*
 * Turns stored hearing-instrument sessions into wear-time estimates for a date range and grades
 * how far each estimate can be trusted. CalculateTimeRange fetches the ordered sessions touching
 * the period and asks the calculator for a lower and an upper bound. DetermineRangePrecision then
 * turns that pair into a midpoint with a half-width error, marked precise or inaccurate against an
 * allowance of half a unit per day of the period. The overlap helpers measure how much of a
 * countable session's wear time falls inside a range. They subtract the part before the range
 * start and, for sessions ending after the range, the part after its end.
 */
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.InternalFramework.Numbers;
using Syrora.OneApp.Module.HearingFitness.Core.Metrics.Calculators;
using Syrora.OneApp.Module.HearingFitness.Core.Sessions;
using System.Diagnostics.CodeAnalysis;
using Syrora.OneApp.Lib.Diagnostics.Contracts;

namespace Syrora.OneApp.Module.HearingFitness.Core.Metrics
{
    internal static class RangeExtensions
    {
        /// <summary>
        /// Allowed error per day of period length; it is multiplied by the period's length in days
        /// to get the largest error still counted as precise.
        /// </summary>
        private static readonly UnsignedDouble ErrorThresholdPerDay = 0.5.AsUnsignedChecked();

        public static async Task<Range<UnsignedDouble>?> CalculateTimeRange(this Range<DateTimeOffset> period,
            string hearingInstrument,
            ISessionsProcessor sessionsProcessor,
            IWearTimeCalculator calculator,
            CancellationToken token = default)
        {
            IReadOnlyList<SessionBase> sessions =
                await sessionsProcessor.GetOrderedSessionsImpactingRangeAsync(hearingInstrument, period, token);

            // No sessions in or touching the period gives null, which DetermineRangePrecision maps
            // to NoResult.
            if (sessions.None())
            {
                return null;
            }

            // Either bound being null makes the whole estimate null rather than a half-open range.
            UnsignedDouble? min = calculator.CalculateMin(sessions, period);
            if (min is null)
            {
                return null;
            }

            UnsignedDouble? max = calculator.CalculateMax(sessions, period);
            if (max is null)
            {
                return null;
            }

            return new Range<UnsignedDouble>(min, max);
        }

        public static IResult DetermineRangePrecision(this Range<UnsignedDouble>? maybeRange,
            Range<DateTimeOffset> period, IAppLogger logger)
        {
            if (maybeRange is not { } range)
            {
                return new NoResult();
            }

            UnsignedDouble periodLengthInDays = (period.To - period.From).TotalDays.AsUnsignedSaturating();

            UnsignedDouble maxError = periodLengthInDays * ErrorThresholdPerDay;

            // The error is half the range width, so the approximation on the next line is the
            // range midpoint.
            UnsignedDouble error = ((double)(range.To - range.From) / 2).AsUnsignedSaturating();

            UnsignedDouble aproximation = range.From + error;

            // Example: a 7-day period allows 7 × 0.5 = 3.5; a range of 10 to 16 gives error 3 and
            // approximation 13, which is precise because 3.5 is not below 3.
            if (maxError < error)
            {
                return new InaccurateResult<UnsignedDouble>(aproximation, error);
            }
            else
            {
                return new PreciseResult<UnsignedDouble>(aproximation, error);
            }
        }

        public static TimeSpan? GetMinOverlapWithRange(this Range<DateTimeOffset> range,
            [NotNull] SessionBase session,
            DateTimeOffset? leftBarrier,
            DateTimeOffset? rightBarrier)
        {
            // Only countable sessions carry wear and charge times; any other session yields null
            // so the caller can fall back.
            if (session is not CountableSession countableSession)
            {
                return null;
            }

            // A session with no end borrows the right barrier as its end; the with-expression
            // builds a new instance, so the session passed in keeps its own end.
            countableSession = countableSession with { SessionEnd = countableSession.SessionEnd ?? rightBarrier };

            if (countableSession.SessionEnd is not { } sessionEnd)
            {
                return null;
            }

            // The session ends after the range, so besides the time before the range start, the
            // part after the range end must also be cut.
            if (range.To < sessionEnd)
            {
                // Structured sessions stop wearing at their end minus the charge time;
                // not-structured sessions are taken to wear right up to their end.
                DateTimeOffset overlapStartPoint = countableSession switch
                {
                    NotStructuredSession => sessionEnd,
                    _ => sessionEnd - countableSession.ChargeTime,
                };

                if (overlapStartPoint < range.From)
                {
                    return TimeSpan.Zero;
                }

                // Example: range 10:00–12:00, structured session ending 13:00 with 0:30 charge and
                // 4:00 wear; wear runs 8:30–12:30, so 1:30 is cut on the left and 0:30 on the
                // right, leaving 2:00.
                TimeSpan wearTimeToCut = countableSession.GetSpaceOnLeft(leftBarrier, range) ?? TimeSpan.Zero;
                wearTimeToCut += (overlapStartPoint - range.To).ZeroIfNegative();

                return CutOnOverlapWithRange(countableSession, wearTimeToCut);
            }

            // The session ends inside the range, so only the left side is trimmed; when the left
            // space can't be found, the overlap is zero.
            TimeSpan? timeToCut = countableSession.GetSpaceOnLeft(leftBarrier, range);
            return timeToCut is null ? TimeSpan.Zero : CutOnOverlapWithRange(countableSession, timeToCut.Value);
        }

        public static TimeSpan GetMinOverlapWithRangeOnLeft(this Range<DateTimeOffset> range,
            [NotNull] SessionBase sessionBase, DateTimeOffset? leftBarrier)
        {
            // The right barrier is null here, so sessions without an end are not given one and
            // come back null.
            if (range.GetMinOverlapWithRange(sessionBase, leftBarrier, null) is { } overlap)
            {
                return overlap;
            }

            // For a countable session with no end, the left barrier alone fixes the start: wear
            // time minus how far the range start lies past the barrier.
            if (leftBarrier.HasValue && sessionBase is CountableSession countableSession)
            {
                TimeSpan timeToCut = (range.From - leftBarrier.Value).ZeroIfNegative();

                return CutOnOverlapWithRange(countableSession, timeToCut);
            }

            return TimeSpan.Zero;
        }

        private static TimeSpan? GetSpaceOnLeft(this CountableSession session, DateTimeOffset? leftBarrier,
            Range<DateTimeOffset> range)
        {
            TimeSpan difference;

            if (session is NotStructuredSession { SessionsGap: > 1 })
            {
                // Without a barrier such a session has no known start, so the caller gets null.
                if (leftBarrier is not { } barrier)
                {
                    return null;
                }

                // session is not structured and contains gap
                // this mean, that this shouldn't be cut from the end, but from the start
                difference = (range.From - barrier).ZeroIfNegative();
            }
            else
            {
                if (session.SessionEnd is not { } sessionEnd)
                {
                    return null;
                }

                // session is structured, so we just need to use session end
                DateTimeOffset sessionStart = sessionEnd - session.ChargeTime - session.WearTime;

                // Time from the reconstructed start to the range start, zero when the session
                // began inside the range.
                difference = (range.From - sessionStart).ZeroIfNegative();
            }

            return difference;
        }

        private static TimeSpan CutOnOverlapWithRange(CountableSession countableSession, TimeSpan timeToCut)
        {
            // Remaining wear time never drops below zero, even when the cut exceeds it.
            return (countableSession.WearTime - timeToCut).ZeroIfNegative();
        }
    }
}
