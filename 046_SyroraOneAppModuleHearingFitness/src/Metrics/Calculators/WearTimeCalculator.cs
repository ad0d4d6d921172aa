/*
 * Computes lower and upper bounds, in hours, of how much wear time from a list of sessions falls
 * inside a time range. CalculateMin narrows the list to the sessions that may overlap the range
 * and keeps the neighbouring boundaries as barriers. It then hands one session or several to the
 * SessionCalculationsExtensions helpers. CalculateMax splits the list into subgroups at anchor
 * sessions and takes each subgroup's best placement of its unanchored sessions. It adds the
 * starting anchor's clipped time and sums over all subgroups.
 */
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.InternalFramework.Numbers;
using Syrora.OneApp.Module.HearingFitness.Core.Sessions;
using static Syrora.OneApp.Module.HearingFitness.Core.Sessions.SessionsExtensions;

namespace Syrora.OneApp.Module.HearingFitness.Core.Metrics.Calculators;

internal sealed class WearTimeCalculator : IWearTimeCalculator
{
    public UnsignedDouble? CalculateMin(IReadOnlyList<SessionBase> sessions, Range<DateTimeOffset> range)
    {
        // Without any CountableSession, the minimum is null (unknown) rather than zero;
        // CalculateMax makes no such distinction.
        if (sessions
            .OfType<CountableSession>()
            .None())
        {
            return null;
        }

        // The returned boundaries of the neighbouring sessions are passed on as the left and right
        // barriers that limit where an in-range session can lie.
        var (firstSession, previousEnd) = sessions.SkipSessionsThatCanEndBefore(range.From);
        var (sessionsInRange, nextStart) = firstSession.SkipSessionsThatCanStartAfter(range.To);

        // Zero in-range sessions give 0 and exactly one is bounded by both barriers. Two or more
        // count edge overlaps for the first and last plus full wear time for the ones between;
        // that helper returns null only below two sessions.
        var result = sessionsInRange.Count switch
        {
            0 => 0D.AsUnsignedSaturating(),
            1 => sessionsInRange.Single().AssignSingleMinSession(previousEnd, nextStart, range),
            _ => sessionsInRange.AssignMultipleMinSessions(previousEnd, nextStart, range)
        };

        return result;
    }

    public UnsignedDouble CalculateMax(IReadOnlyList<SessionBase> sessions, Range<DateTimeOffset> range)
    {
        // MaxSessionStart is the start function the split uses. Subgroups are evaluated
        // independently, and their TimeSpans are summed before conversion to hours.
        var subGroups = sessions.SplitSessionsByAnchors(MaxSessionStart);
        var result = subGroups.Sum(subGroup => CalculatePartialMax(subGroup, range));
        return result.TotalHours.AsUnsignedSaturating();
    }

    private TimeSpan CalculateAnchorTime(SessionBase session, Range<DateTimeOffset> range)
    {
        var anchor = AsCountableSession(session);
        // The end is widened by the end read-time error, giving the latest the anchor could have
        // ended. SessionEnd must be set here.
        var anchorEnd = session.SessionEnd!.Value + session.MaximumSessionEndReadTimeError;
        return RemovePartsLeadingBeforeAndFollowingAfterRange(anchor, range, anchorEnd);

        // A LoneSession becomes a SingularSession with zero wear and charge time but the same end
        // and end error. Any other session must already be countable, or the cast throws.
        static CountableSession AsCountableSession(SessionBase anchor)
        {
            return anchor is LoneSession loneSession
                ? new SingularSession(anchor.SessionId, TimeSpan.Zero, TimeSpan.Zero, anchor.SessionEnd, loneSession.MaximumSessionEndReadTimeError)
                : (CountableSession)anchor;
        }
    }

    private TimeSpan CalculatePartialMax(SubGroupedSessions subGroup, Range<DateTimeOffset> range)
    {
        // Unanchored sessions are widened by their read-time errors and trimmed with ShortenBy to
        // fit between the starting anchor's end and the subgroup end. The candidate arrangements
        // are then listed relative to range.From.
        var sessionsWithinSubGroup = subGroup
            .NonAnchoredSessionsBetween
            .ExtendWithReadTimeError()
            .TrimSessionsExtendingRange(subGroup.SubGroupEnd - subGroup.StartingAnchorEnd, ShortenBy)
            .GetAllLocalMaximumPositions(subGroup.StartingAnchorEnd, subGroup.SubGroupEnd, range.From);

        // The contributions in each arrangement are summed and the largest sum is kept. No
        // arrangements at all gives zero.
        var maxWhenAssigningToTheLeft = sessionsWithinSubGroup
            .Select(x => x.Sum(session =>
            {
                if (!session.SessionEnd.HasValue)
                {
                    return TimeSpan.Zero;
                }

                // A NotStructuredSession may place its wear anywhere from its latest possible
                // start to its end, so it counts its overlap with the range, capped at its wear
                // time. Example: window 08:00–12:00, range 10:00–18:00, wear 3 h gives min(2 h, 3
                // h) = 2 h.
                if (session is NotStructuredSession)
                {
                    var sessionStart = range.From.Max(MaxSessionStart(session));
                    var sessionEnd = range.To.Min(session.SessionEnd.Value);
                    var usedSpaceInRange = (sessionEnd - sessionStart).ZeroIfNegative();
                    return usedSpaceInRange.Min(session.WearTime);
                }

                // Other sessions are laid out as wear followed by charge ending at SessionEnd, and
                // wear outside the range is cut. Example: end 20:00, charge 1 h, wear 5 h puts
                // wear at 14:00–19:00. A range of 15:00–18:00 cuts 1 h at each side, leaving 3 h.
                var chargingTimeStart = session.SessionEnd.Value - session.ChargeTime;
                var wearTimeStart = chargingTimeStart - session.WearTime;
                var allowedFreeSpaceAtRangeStart = (range.From - wearTimeStart).ZeroIfNegative();
                var allowedFreeSpaceAtRangeEnd = (chargingTimeStart - range.To).ZeroIfNegative();
                return (session.WearTime - allowedFreeSpaceAtRangeStart - allowedFreeSpaceAtRangeEnd).ZeroIfNegative();
            }))
            .DefaultIfEmpty(TimeSpan.Zero)
            .Max();

        // The anchor's own clipped time is added once per subgroup, after the best arrangement is
        // chosen.
        maxWhenAssigningToTheLeft += CalculateAnchorTime(subGroup.StartingAnchor, range);
        return maxWhenAssigningToTheLeft;
    }

    private DateTimeOffset MaxSessionStart(CountableSession session)
    {
        // The start is end minus wear and charge, moved earlier by the total read-time error and
        // back by the end error. Example: end 20:00, wear 5 h, charge 1 h, total error 30 min, end
        // error 10 min gives 13:40.
        var localSessionStart = session.SessionEnd!.Value - session.WearTime - session.ChargeTime;
        return localSessionStart - session.MaximumTotalReadTimeError + session.MaximumSessionEndReadTimeError;
    }

    private TimeSpan RemovePartsLeadingBeforeAndFollowingAfterRange(
        CountableSession? anchor,
        Range<DateTimeOffset> range,
        DateTimeOffset anchorEnd)
    {
        if (anchor != null)
        {
            // The total read-time error is added because the anchor may have been worn that much
            // longer than recorded.
            var anchorWearTime = anchor.WearTime + anchor.MaximumTotalReadTimeError;

            // Remove anchor's wear time that is leading before the range start.
            var maxSessionStart = MaxSessionStart(anchor);
            // Only a NotStructuredSession's charge time shrinks the leading cut; other anchors use
            // zero here.
            var anchorChargeTime = (anchor as NotStructuredSession)?.ChargeTime ?? TimeSpan.Zero;
            anchorWearTime = anchorWearTime.Subtract((range.From - maxSessionStart - anchorChargeTime).ZeroIfNegative());

            // Remove anchor's wear time that is following after the range end.
            var anchorChargeTimeStart = anchorEnd - range.To - anchor.ChargeTime;
            return anchorWearTime.Subtract(anchorChargeTimeStart.ZeroIfNegative()).ZeroIfNegative();
        }

        return TimeSpan.Zero;
    }

    private static CountableSession ShortenBy(CountableSession session, TimeSpan timeToCut)
    {
        // Removes timeToCut from the session's end, using up charge time first and then wear time.
        // Example: charge 1 h, wear 4 h, cut 90 min gives charge 0, wear 3.5 h, and an end 90 min
        // earlier.
        return session.ChargeTime < timeToCut
            ? session with
            {
                WearTime = session.WearTime + session.ChargeTime - timeToCut,
                ChargeTime = TimeSpan.Zero,
                SessionEnd = session.SessionEnd - timeToCut,
            }
            : session with
            {
                ChargeTime = session.ChargeTime - timeToCut,
                SessionEnd = session.SessionEnd - timeToCut,
            };
    }
}
