/*
 * Holds one sub-group of sessions: a starting anchor session, the end time of the group and the
 * countable sessions passed in with them, plus the anchor's non-null end copied out by Create.
 */
namespace Syrora.OneApp.Module.HearingFitness.Core.Sessions;

internal class SubGroupedSessions
{
    public SessionBase StartingAnchor { get; }
    public DateTimeOffset StartingAnchorEnd { get; }
    public DateTimeOffset SubGroupEnd { get; }
    public IReadOnlyList<CountableSession> NonAnchoredSessionsBetween { get; }

    private SubGroupedSessions(SessionBase startingAnchor, DateTimeOffset subGroupEnd, IReadOnlyList<CountableSession> nonAnchoredSessionsBetween, DateTimeOffset startingAnchorEnd)
    {
        StartingAnchor = startingAnchor;
        SubGroupEnd = subGroupEnd;
        NonAnchoredSessionsBetween = nonAnchoredSessionsBetween;
        StartingAnchorEnd = startingAnchorEnd;
    }

    /// <summary>
    /// Returns null when the anchor has no end or ends after subGroupEnd, while an anchor ending
    /// exactly at subGroupEnd is accepted. Example: an anchor ending at 10:00 with subGroupEnd
    /// 09:59 gives null.
    /// </summary>
    public static SubGroupedSessions? Create(SessionBase startingAnchor, DateTimeOffset subGroupEnd, IReadOnlyList<CountableSession> nonAnchoredSessionsBetween)
    {
        if (startingAnchor.SessionEnd is not { } startingAnchorEnd)
        {
            return null;
        }
        if (startingAnchor.SessionEnd > subGroupEnd)
        {
            return null;
        }
        return new(startingAnchor, subGroupEnd, nonAnchoredSessionsBetween, startingAnchorEnd);
    }
}
