#region usings

using System.Linq;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic;

#endregion

namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Based on Split Connectinfo.cs, but for Phoenix.BusinessLogic.DetectConnectManager.ConnectInfo
/// </summary>
public static class ConnectInfoExtensions
{
    /// <summary>
    /// Returns <see langword="true"/> if all <see cref="StrictSide"/>s in the <paramref name="info"/> don't have any value.
    /// </summary>
    public static bool AreAllSidesNull(this Sideable<ConnectInfo> info)
    {
        // Checks both sides directly, regardless of which sides StrictSides would yield.
        return info.Value(StrictSide.Right) == null && info.Value(StrictSide.Left) == null;
    }

    /// <summary>
    /// Returns <see langword="true"/> if all <see cref="StrictSide"/>s in the <paramref name="info"/> are in the specified
    /// <paramref name="status"/>.
    /// </summary>
    /// <param name="info">The <see cref="Sideable{ConnectInfo}"/> to check.</param>
    /// <param name="status">The status to check for.</param>
    public static bool AreAllSidesInStatus(this Sideable<ConnectInfo> info, InstrumentConnectionStatus status)
    {
        if (info == null)
        {
            return false;
        }

        // Uses All over the sides StrictSides yields, so if it yields none the result is true.
        return info.StrictSides().All(side => info.IsInStatus(side, status));
    }

    /// <summary>
    /// Returns <see langword="true"/> if some <see cref="StrictSide"/>s in the <paramref name="info"/> are in the specified
    /// <paramref name="status"/>.
    /// </summary>
    /// <param name="info">The <see cref="Sideable{ConnectInfo}"/> to check.</param>
    /// <param name="status">The status to check for.</param>
    public static bool IsInStatus(this Sideable<ConnectInfo> info, InstrumentConnectionStatus status)
    {
        if (info == null)
        {
            return false;
        }

        // True as soon as one side matches; a null side value just does not match.
        return info.StrictSides().Any(side => info.IsInStatus(side, status));
    }

    /// <summary>
    /// Returns <see langword="true"/> if the <paramref name="info"/> is in the specified paramref name="status"/>.
    /// </summary>
    /// <param name="info">The <see cref="Sideable{ConnectInfo}"/> to check.</param>
    /// <param name="side">The <see cref="StrictSide"/> to check.</param>
    /// <param name="status">The status to check for.</param>
    public static bool IsInStatus(this Sideable<ConnectInfo> info, StrictSide side, InstrumentConnectionStatus status)
    {
        if (info == null)
        {
            return false;
        }

        return info.Value(side).IsInStatus(status);
    }

    /// <summary>
    /// Returns <see langword="true"/> if the <paramref name="info"/> is in the specified paramref name="status"/>.
    /// </summary>
    /// <param name="info">The <see cref="ConnectInfo"/> to check.</param>
    /// <param name="status">The status to check for.</param>
    public static bool IsInStatus(this ConnectInfo info, InstrumentConnectionStatus status)
    {
        // A missing side (null) is never in any status, so callers can pass an absent side
        // directly.
        return info != null && info.ConnectionStatus == status;
    }

    /// <summary>
    /// Returns <see langword="true"/> if some <see cref="StrictSide"/>s in the <paramref name="info"/> are in the specified
    /// <paramref name="status"/>.
    /// </summary>
    /// <param name="info">The <see cref="Sideable{ConnectInfo}"/> to check.</param>
    /// <param name="status">The status to check for.</param>
    public static bool IsInStatus(this Sideable<ConnectInfo> info, InstrumentPersistenceStatus status)
    {
        if (info == null)
        {
            return false;
        }

        // Same any-side rule as for connection status, applied to the persistence status.
        return info.StrictSides().Any(side => info.IsInStatus(side, status));
    }

    /// <summary>
    /// Returns <see langword="true"/> if the <paramref name="info"/> is in the specified paramref name="status"/>.
    /// </summary>
    /// <param name="info">The <see cref="Sideable{ConnectInfo}"/> to check.</param>
    /// <param name="side">The <see cref="StrictSide"/> to check.</param>
    /// <param name="status">The status to check for.</param>
    public static bool IsInStatus(this Sideable<ConnectInfo> info, StrictSide side, InstrumentPersistenceStatus status)
    {
        // This overload has no null guard on info, unlike the connection-status overload above.
        return info.Value(side).IsInStatus(status);
    }

    /// <summary>
    /// Returns <see langword="true"/> if the <paramref name="info"/> is in the specified paramref name="status"/>.
    /// </summary>
    /// <param name="info">The <see cref="ConnectInfo"/> to check.</param>
    /// <param name="status">The status to check for.</param>
    public static bool IsInStatus(this ConnectInfo info, InstrumentPersistenceStatus status)
    {
        return info != null && info.PersistenceStatus == status;
    }

    /// <summary>
    /// Returns <see langword="true"/> if the <paramref name="info"/> contains any of the supplied <paramref name="conflictTypes"/>.
    /// </summary>
    /// <param name="info">The <see cref="ConnectInfo"/> to check.</param>
    /// <param name="conflictTypes">The conflict types to look for.</param>
    public static bool HasConflict(this Sideable<ConnectInfo> info, params ConnectConflictType[] conflictTypes)
    {
        if (info == null)
        {
            return false;
        }

        // True if either side has one of the given conflicts under the CommunicationFailed rule
        // below.
        return info.StrictSides().Any(side => info.HasConflict(side, conflictTypes));
    }

    /// <summary>
    /// Returns <see langword="true"/> if the <paramref name="info"/> has a <see cref="StrictSide"/>value and contains any of the supplied
    /// <paramref name="conflictTypes"/>.
    /// </summary>
    /// <param name="info">The <see cref="ConnectInfo"/> to check.</param>
    /// <param name="side">The <see cref="StrictSide"/> to get the info for.</param>
    /// <param name="conflictTypes">The conflict types to look for.</param>
    public static bool HasConflict(this Sideable<ConnectInfo> info, StrictSide side, params ConnectConflictType[] conflictTypes)
    {
        if (info == null)
        {
            return false;
        }

        return info.Value(side).HasConflict(conflictTypes);
    }

    /// <summary>
    /// Returns <see langword="true"/> if the <paramref name="info"/> contains any of the supplied <paramref name="conflictTypes"/>.
    /// </summary>
    /// <param name="info">The <see cref="ConnectInfo"/> to check.</param>
    /// <param name="conflictTypes">The conflict types to look for.</param>
    public static bool HasConflict(this ConnectInfo info, params ConnectConflictType[] conflictTypes)
    {
        // A conflict only counts while the side is in CommunicationFailed; conflicts listed in any
        // other status are ignored. Null info, null Conflicts or an empty conflictTypes array all
        // give false.
        return  info.IsInStatus(InstrumentConnectionStatus.CommunicationFailed) && 
                (info?.Conflicts?.Intersect(conflictTypes).Any()).GetValueOrDefault();
    }

    /// <summary>
    /// Returns <see langword="true"/> if the <paramref name="info"/> has a <see cref="StrictSide"/>value and contains any conflicts.
    /// </summary>
    /// <param name="info">The <see cref="ConnectInfo"/> to check.</param>
    /// <param name="side">The <see cref="StrictSide"/> to get the info for.</param>
    public static bool HasAnyConflict(this Sideable<ConnectInfo> info, StrictSide side)
    {
        // The status check uses the per-side overload, so a conflict on this side counts only
        // when this side is in CommunicationFailed.
        return  info.IsInStatus(side, InstrumentConnectionStatus.CommunicationFailed) &&
                (info?.Value(side)?.Conflicts?.Any()).GetValueOrDefault();
    }

    /// <summary>
    /// Returns <see langword="true"/> if the <paramref name="info"/> is in <see cref="InstrumentConnectionStatus.NotConnected"/> or
    /// <see cref="InstrumentConnectionStatus.ConnectionError"/> and has non-<see langword="null"/> <see cref="CommunicationErrorInfo"/>.
    /// </summary>
    /// <param name="info">The <see cref="Sideable{ConnectInfo}"/> to check.</param>
    /// <param name="side">The <see cref="StrictSide"/> to check.</param>
    public static bool HasError(this Sideable<ConnectInfo> info, StrictSide side)
    {
        // NotConnected alone is not an error; the side must also carry ErrorInfo, and a null info
        // or side value gives false.
        return (info.IsInStatus(side, InstrumentConnectionStatus.NotConnected) || info.IsInStatus(side, InstrumentConnectionStatus.ConnectionError)) &&
               info?.Value(side)?.ErrorInfo != null;
    }

    /// <summary>
    /// Any side has an error (179's ConnectionModule, ShouldCloseEntertainment and ShouldCloseVerifitEntertainment call it so).
    /// </summary>
    public static bool HasError(this Sideable<ConnectInfo> info)
    {
        return info != null && info.StrictSides().Any(side => info.HasError(side));
    }

    /// <summary>
    /// Returns <see langword="true"/> if the <paramref name="info"/> has a communication error for which to give connection advice.
    /// </summary>
    public static bool HasMediumConnectionError(this Sideable<ConnectInfo> info)
    {
        // Only a WrongCable error code qualifies. The lambda dereferences each value without a
        // null check, so it relies on AsEnumerable yielding only present sides.
        return info.AsEnumerable().Any(ci => 
                                           ci.ErrorInfo is { ErrorCode: CommunicationErrorCode.WrongCable });
    }
}
