using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.InternalFramework.Numbers;
using Syrora.OneApp.Module.HearingFitness.Core.Sessions;

namespace Syrora.OneApp.Module.HearingFitness.Core.Metrics.Calculators;

/// <summary>
/// Helpers for the minimum wear-time estimate. Every result is in hours and clamped so it is never
/// negative.
/// </summary>
internal static class SessionCalculationsExtensions
{
    
    public static UnsignedDouble AssignSingleMinSession(
        this SessionBase single,
        DateTimeOffset? leftBarrier,
        DateTimeOffset? rightBarrier,
        Range<DateTimeOffset> range)
    {
        // Only countable sessions carry wear time, so any other kind adds nothing to the minimum.
        if (single is not CountableSession countableSession)
        {
            return 0D.AsUnsignedSaturating();
        }

        // An overlap that can be pinned down without the barrier slack wins outright. The fallback
        // below is used only when it is null.
        var minOverlapWithRange = range.GetMinOverlapWithRange(countableSession, leftBarrier, rightBarrier);
        if (minOverlapWithRange is not null)
        {
            return minOverlapWithRange.Value.TotalHours.AsUnsignedSaturating();
        }

        // Without both neighbours there is no bound on how far the session could slide, so nothing
        // is guaranteed inside the range.
        if (leftBarrier is null || rightBarrier is null)
        {
            return 0D.AsUnsignedSaturating();
        }

        var freeSpaceToLeft = range.From - leftBarrier.Value;
        var freeSpaceToRight = rightBarrier.Value - range.To;
        // Charge time has to fit after the wear time, so it uses up free space on the right first.
        // The difference is floored at zero, so a large charge time cannot make it negative.
        var freeSpaceAfterChargeTime = (freeSpaceToRight - countableSession.ChargeTime).Max(TimeSpan.Zero);
        return SumMinForAssignSingleMinSession(countableSession, freeSpaceToLeft, freeSpaceAfterChargeTime);
    }

    /// <summary>
    /// Returns null for fewer than two sessions, so the caller must send the single-session case to
    /// AssignSingleMinSession.
    /// </summary>
    public static UnsignedDouble? AssignMultipleMinSessions(
        this IReadOnlyList<SessionBase> sessions,
        DateTimeOffset? leftBarrier,
        DateTimeOffset? rightBarrier,
        Range<DateTimeOffset> range)
    {
        if (sessions.Count < 2)
        {
            return null;
        }

        var leftOverlap = range.GetMinOverlapWithRangeOnLeft(sessions[0], leftBarrier);
        // The last session's overlap falls back to zero when it cannot be bounded, so only the
        // middle sessions are certain to count.
        var rightOverlap = range.GetMinOverlapWithRange(sessions[^1], null, rightBarrier) ?? TimeSpan.Zero;

        return SumMinForAssignMultipleMinSessions(sessions, leftOverlap, rightOverlap);
    }

    /// <summary>
    /// Sums all session's wear times, ignoring first and last element of given list, and adds given overlaps.
    /// </summary>
    private static UnsignedDouble SumMinForAssignMultipleMinSessions(IReadOnlyList<SessionBase> sessions, TimeSpan leftOverlap, TimeSpan rightOverlap)
    {
        // The middle sessions lie wholly inside the range, so their full wear time counts.
        // Non-countable sessions between them are dropped.
        var middleSum = sessions
            .Skip(1)
            .SkipLast(1)
            .OfType<CountableSession>()
            .Select(x => x.WearTime)
            .Aggregate(TimeSpan.Zero, (x, y) => x + y);

        var result = middleSum + leftOverlap + rightOverlap;
        return result.TotalHours.AsUnsignedSaturating();
    }

    /// <summary>
    /// Sums minimum of minimal and maximum theoretical wear time. It uses WearTime - freeSpace as assigment,
    /// because every free space we have can be fulfilled with wear time. For example:
    /// <ul>
    /// <li>for assigning at maximum we will:
    /// <ul>
    /// <li>take maximum wear time as it follows: endDate - wear time - charge time </li> 
    /// <li>remove place before range (1) </li> 
    /// <li>then remove place after range (2) </li>
    /// <li>repeat this operation for each individual session in range </li>
    /// </ul>
    /// <li>for minimum assignment we do exactly opposite:
    /// <ul>
    /// <li>take minimum wear time as it follows: endDate - wear time</li> 
    /// <li>remove place after range (3) </li>
    /// <li>remove place before range </li>
    /// <li>repeat this operation for each individual session in range</li>
    /// </ul>
    /// </ul>
    /// Produced (1) and (2) defines maximum wear time in the case and (3) defines minimum wear time.
    /// </summary>
    private static UnsignedDouble SumMinForAssignSingleMinSession(
        CountableSession countableSession,
        TimeSpan leftFreeSpace,
        TimeSpan freeSpaceAfterChargeTime)
    {
        // Example: wear 5h with 2h free on the left gives 3h. With 6h free after charging it gives
        // 0h, so the result is 0h. Each side is floored at zero before the smaller one is taken.
        var caseOfMax = (countableSession.WearTime - leftFreeSpace).Max(TimeSpan.Zero);
        var caseOfMin = (countableSession.WearTime - freeSpaceAfterChargeTime).Max(TimeSpan.Zero);
        var result = caseOfMax.Min(caseOfMin);

        return result.TotalHours.AsUnsignedSaturating();
    }
}
