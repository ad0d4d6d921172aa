using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;

namespace Syrora.OneApp.Module.HearingFitness.Core.Sessions;

/// <summary>
/// Placement rules for sessions whose position on the time line is known only within read-time errors.
/// </summary>
internal static class SessionsExtensions
{
    public static SessionableCounters OfSamplingType(this IEnumerable<ISessionable> counters, SamplingType samplingType)
        => SessionableCounters.OfSamplingType(counters, samplingType);

    /// <summary>
    /// Wear time runs first, then charge time, up to the session end.
    /// </summary>
    public static DateTimeOffset? SessionStart(this CountableSession session)
        => session.SessionEnd - session.WearTime - session.ChargeTime;

    /// <summary>
    /// The counter, if its session ends after the given time; else null.
    /// </summary>
    public static ISessionable? WhichEndsAfter(this ISessionable? counter, DateTimeOffset time)
        => counter?.NativeSessionEnd > time ? counter : null;

    /// <summary>
    /// Drops the leading sessions that end before <paramref name="from"/> even with their read-time error;
    /// the earliest end of the last one dropped bounds where the next may start.
    /// </summary>
    public static (IReadOnlyList<SessionBase> Sessions, DateTimeOffset? PreviousEnd) SkipSessionsThatCanEndBefore(
        this IReadOnlyList<SessionBase> sessions, DateTimeOffset from)
    {
        DateTimeOffset? previousEnd = null;
        var skipped = 0;
        while (skipped < sessions.Count
               && sessions[skipped].SessionEnd is { } end
               && end + sessions[skipped].MaximumSessionEndReadTimeError < from)
        {
            previousEnd = end - sessions[skipped].MaximumSessionEndReadTimeError;
            skipped++;
        }

        return (sessions.Skip(skipped).ToList(), previousEnd);
    }

    /// <summary>
    /// Drops the trailing sessions that start after <paramref name="to"/> even with their read-time error;
    /// the latest start of the first one dropped bounds where the one before may end.
    /// </summary>
    public static (IReadOnlyList<SessionBase> Sessions, DateTimeOffset? NextStart) SkipSessionsThatCanStartAfter(
        this IReadOnlyList<SessionBase> sessions, DateTimeOffset to)
    {
        DateTimeOffset? nextStart = null;
        var kept = sessions.Count;
        while (kept > 0 && EarliestStart(sessions[kept - 1]) is { } start && start > to)
        {
            nextStart = LatestStart(sessions[kept - 1]);
            kept--;
        }

        return (sessions.Take(kept).ToList(), nextStart);
    }

    /// <summary>
    /// Splits at the sessions whose start is fixed (all but the not structured ones): each group runs from
    /// one anchor to the latest start of the next one, or to the last session's end.
    /// </summary>
    public static IEnumerable<SubGroupedSessions> SplitSessionsByAnchors(this IReadOnlyList<SessionBase> sessions,
        Func<CountableSession, DateTimeOffset> maxSessionStart)
    {
        var groups = new List<SubGroupedSessions>();
        SessionBase? anchor = null;
        var between = new List<CountableSession>();
        foreach (var session in sessions)
        {
            if (session is NotStructuredSession notStructured)
            {
                between.Add(notStructured);
                continue;
            }

            if (anchor != null && (session is CountableSession countable ? maxSessionStart(countable) : session.SessionEnd) is { } groupEnd)
            {
                AddGroup(groups, anchor, groupEnd, between);
            }

            anchor = session;
            between = new List<CountableSession>();
        }

        if (anchor != null && (between.LastOrDefault()?.SessionEnd ?? anchor.SessionEnd) is { } lastEnd)
        {
            AddGroup(groups, anchor, lastEnd, between);
        }

        return groups;
    }

    /// <summary>
    /// Counts the whole read-time error of each session as wear time.
    /// </summary>
    public static IReadOnlyList<CountableSession> ExtendWithReadTimeError(this IReadOnlyList<CountableSession> sessions)
        => sessions.Select(x => x with { WearTime = x.WearTime + x.MaximumTotalReadTimeError }).ToList();

    /// <summary>
    /// Shortens the sessions, last first, until together they fit in <paramref name="space"/>.
    /// </summary>
    public static IReadOnlyList<CountableSession> TrimSessionsExtendingRange(this IReadOnlyList<CountableSession> sessions,
        TimeSpan space, Func<CountableSession, TimeSpan, CountableSession> shortenBy)
    {
        var result = sessions.ToList();
        var excess = result.Aggregate(TimeSpan.Zero, (sum, x) => sum + x.WearTime + x.ChargeTime) - space;
        for (var i = result.Count - 1; i >= 0 && excess > TimeSpan.Zero; i--)
        {
            var cut = (result[i].WearTime + result[i].ChargeTime).Min(excess);
            result[i] = shortenBy(result[i], cut);
            excess -= cut;
        }

        return result;
    }

    /// <summary>
    /// The placements where the sessions lie back to back in their order, the first k packed to
    /// <paramref name="start"/> and the others to <paramref name="end"/>, for every k: the covered time in a
    /// range is largest at one of them.
    /// </summary>
    public static IEnumerable<IReadOnlyList<CountableSession>> GetAllLocalMaximumPositions(
        this IReadOnlyList<CountableSession> sessions, DateTimeOffset start, DateTimeOffset end, DateTimeOffset rangeFrom)
    {
        for (var k = 0; k <= sessions.Count; k++)
        {
            var placed = new CountableSession[sessions.Count];
            var position = start;
            for (var i = 0; i < k; i++)
            {
                position += sessions[i].WearTime + sessions[i].ChargeTime;
                placed[i] = sessions[i] with { SessionEnd = position };
            }

            position = end;
            for (var i = sessions.Count - 1; i >= k; i--)
            {
                placed[i] = sessions[i] with { SessionEnd = position };
                position -= sessions[i].WearTime + sessions[i].ChargeTime;
            }

            // A placement lying wholly before the range start covers nothing of it.
            if (placed.Length == 0 || placed[^1].SessionEnd > rangeFrom)
            {
                yield return placed;
            }
        }
    }

    private static void AddGroup(List<SubGroupedSessions> groups, SessionBase anchor, DateTimeOffset groupEnd, List<CountableSession> between)
    {
        if (SubGroupedSessions.Create(anchor, groupEnd, between) is { } group)
        {
            groups.Add(group);
        }
    }

    private static DateTimeOffset? EarliestStart(SessionBase session)
        => session is CountableSession countable
            ? countable.SessionStart() - countable.MaximumTotalReadTimeError
            : session.SessionEnd - session.MaximumSessionEndReadTimeError;

    private static DateTimeOffset? LatestStart(SessionBase session)
        => session is CountableSession countable
            ? countable.SessionStart() + countable.MaximumSessionEndReadTimeError
            : session.SessionEnd + session.MaximumSessionEndReadTimeError;
}
