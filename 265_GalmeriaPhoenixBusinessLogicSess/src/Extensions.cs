/*
 * Extension helpers used by session management. They test whether an instrument is connected on
 * one side and lazily create the `OfficeSession` before setting its fields. They also give both
 * sides' fitting ids fresh values, look up and replace `DataItem` entries by type in side-specific
 * or common office data, and test audiogram sets for emptiness. Every lookup returns null or does
 * nothing when its input is null, rather than throwing.
 */
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

internal static class Extensions
{
    /// <summary>
    /// True only when the session exists, has a state for that side and that state is
    /// `InstrumentConnected`; a null session or a missing side state yields false.
    /// </summary>
    public static bool IsInstrumentConnected(this MediumConnectionSession? mediumConnectionSession, StrictSide side)
    {
        return mediumConnectionSession?.ConnectionState.Value(side)?.ConnectionStatus == InstrumentConnectionStatus.InstrumentConnected;
    }

    /// <summary>
    /// Creates the `OfficeSession` on first use, so callers never have to check for it before
    /// setting an id.
    /// </summary>
    public static void SetOfficeSessionId(this SessionData session, string sessionId)
    {
        if (session.OfficeSession == null)
            session.OfficeSession = new OfficeSession();

        session.OfficeSession.OfficeSessionId = sessionId;
    }

    public static void SetOfficeClientId(this SessionData session, string clientId)
    {
        if (session.OfficeSession == null)
            session.OfficeSession = new OfficeSession();

        session.OfficeSession.OfficeClientId = clientId;
    }

    public static void SetActiveOfficeAudiogram(this SessionData session, string? officeAudiogram)
    {
        if (session.OfficeSession == null)
            session.OfficeSession = new OfficeSession();

        session.OfficeSession.ActiveAudiogram = officeAudiogram;
    }

    /// <summary>
    /// Only assigns new Guids when a `FittingId` container already exists; it never creates one, so
    /// a session without fitting control state is left untouched.
    /// </summary>
    public static void InvalidateFittingId(this SessionData session)
    {
        if (session.FittingControlState?.FittingId != null)
        {
            session.FittingControlState.FittingId.Left = Guid.NewGuid();
            session.FittingControlState.FittingId.Right = Guid.NewGuid();
        }
    }

    /// <summary>
    /// Overwrites the first element whose `DataType` matches, in place, so the caller's array sees
    /// the change. A type not already present is not added, because the array length cannot grow.
    /// </summary>
    public static void Replace(this DataItem[]? items, DataItem newItem)
    {
        if (items is null || newItem is null)
            return;

        int index = Array.FindIndex(items, e => e.DataType == newItem.DataType);
        if (index >= 0)
        {
            items[index] = newItem;
        }
    }

    /// <summary>
    /// Returns the first item of the given type, or null when the array is null or holds no such
    /// item.
    /// </summary>
    public static DataItem? Find(this DataItem[]? items, DataItemType itemType)
    {
        if (items == null)
            return null;

        return items.FirstOrDefault(e => e.DataType == itemType);
    }

    /// <summary>
    /// Looks up the item in the per-side data for `side`; a null office data or null `Data` gives
    /// null.
    /// </summary>
    public static DataItem? Find(this OfficeSessionData? officeData, StrictSide side, DataItemType itemType)
    {
        if (officeData == null || officeData.Data == null)
            return null;

        var items = officeData.Data.Value(side);
        return Find(items, itemType);
    }

    /// <summary>
    /// Same lookup as above, but in `CommonData`, which is shared by both sides.
    /// </summary>
    public static DataItem? Find(this OfficeSessionData? officeData, DataItemType itemType)
    {
        if (officeData == null || officeData.CommonData == null)
            return null;

        var items = officeData.CommonData;
        return Find(items, itemType);
    }

    /// <summary>
    /// True when the sideable is null, has no sides, or every present set is empty. For example,
    /// Left with an AC audiogram and Right with no audiograms gives false.
    /// </summary>
    public static bool IsNullOrEmpty(this Sideable<AudiogramSet>? sideable) => sideable != null && sideable.Any() ? sideable.All(set => set.IsEmpty()) : true;

    /// <summary>
    /// A set counts as empty only when the AC, BC and UCL audiograms are all null.
    /// </summary>
    public static bool IsEmpty(this AudiogramSet audiogramSet) => audiogramSet.ACAudiogram == null && audiogramSet.BCAudiogram == null && audiogramSet.UCLAudiogram == null;
}
