/*
 * Holds a snapshot of both sides' connection, program and volume data and derives combined values
 * from it. In the muted and volume helpers only sides in the Connected state count, and a null
 * mute flag is read as not muted.
 */
using System.Collections.Generic;
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;

namespace Syrora.OneApp.Platforms.Android.Widget.AppState;

public sealed record WidgetState
(
    WatchConnectionState? LeftConnectionState,
    WatchConnectionState? RightConnectionState,
    WatchHearingAidProgram SelectedProgram,
    IEnumerable<WatchHearingAidProgram> AvailablePrograms,
    int? LeftCurrentVolume,
    int? RightCurrentVolume,
    int? LeftMaxVolume,
    int? RightMaxVolume,
    int? LeftMinVolume,
    int? RightMinVolume,
    bool? LeftIsMuted,
    bool? RightIsMuted
)
{
    /// <summary>
    /// True when either side's state equals any of the passed states. With no states passed it
    /// returns false, and a null side state never matches.
    /// </summary>
    public bool AnyStatusIs(params WatchConnectionState[] states) => System.Array.Exists(states, state => LeftConnectionState == state || RightConnectionState == state);

    /// <summary>
    /// True when at least one side is connected and muted and no connected side is unmuted. For
    /// example, left Connected and muted with right InChargerCharging gives true, while both sides
    /// disconnected gives false.
    /// </summary>
    public bool AreAllConnectedMuted()
    {
        bool leftIsMuted = LeftConnectionState == WatchConnectionState.Connected && (LeftIsMuted ?? false);
        bool rightIsMuted = RightConnectionState == WatchConnectionState.Connected && (RightIsMuted ?? false);

        return (leftIsMuted || rightIsMuted)
            && (leftIsMuted || LeftConnectionState != WatchConnectionState.Connected)
            && (rightIsMuted || RightConnectionState != WatchConnectionState.Connected);
    }

    public int? GetMaxVolume()
    {
        int? result = null;
        bool leftIsMuted = LeftIsMuted ?? false;
        bool rightIsMuted = RightIsMuted ?? false;
        int? leftMaxVolume = LeftMaxVolume;
        int? rightMaxVolume = RightMaxVolume;
        bool isLeftConnected = LeftConnectionState == WatchConnectionState.Connected;
        bool isRightConnected = RightConnectionState == WatchConnectionState.Connected;

        // The two checks run in order, so when neither side is both connected and unmuted, the
        // second check wins and the left value is returned.
        if (leftIsMuted || !isLeftConnected) result = rightMaxVolume;
        if (rightIsMuted || !isRightConnected) result = leftMaxVolume;
        // When both sides are usable, the larger maximum is kept. The lifted >= is false if either
        // value is null, so left 10 with right null returns null.
        if (!leftIsMuted && isLeftConnected && !rightIsMuted && isRightConnected) result = leftMaxVolume >= rightMaxVolume ? leftMaxVolume : rightMaxVolume;

        return result;
    }
    
    public int? GetMinVolume()
    {
        int? result = null;
        bool leftIsMuted = LeftIsMuted ?? false;
        bool rightIsMuted = RightIsMuted ?? false;
        int? leftMinVolume = LeftMinVolume;
        int? rightMinVolume = RightMinVolume;
        bool isLeftConnected = LeftConnectionState == WatchConnectionState.Connected;
        bool isRightConnected = RightConnectionState == WatchConnectionState.Connected;

        if (leftIsMuted || !isLeftConnected) result = rightMinVolume;
        if (rightIsMuted || !isRightConnected) result = leftMinVolume;
        // Uses the same selection as GetMaxVolume but keeps the smaller minimum; for example, left
        // 2 and right 4 returns 2.
        if (!leftIsMuted && isLeftConnected && !rightIsMuted && isRightConnected) result = leftMinVolume <= rightMinVolume ? leftMinVolume : rightMinVolume;

        return result;
    }
    
    /// <summary>
    /// Picks from the current volumes by the same rules as GetMaxVolume: the value of the only
    /// usable side, or the larger one when both sides are connected and unmuted.
    /// </summary>
    public int? GetBiggerUnmutedVolumeValue()
    {
        int? result = null;
        bool leftIsMuted = LeftIsMuted ?? false;
        bool rightIsMuted = RightIsMuted ?? false;
        int? leftCurrentVolume = LeftCurrentVolume;
        int? rightCurrentVolume = RightCurrentVolume;
        bool isLeftConnected = LeftConnectionState == WatchConnectionState.Connected;
        bool isRightConnected = RightConnectionState == WatchConnectionState.Connected;

        if (leftIsMuted || !isLeftConnected) result = rightCurrentVolume;
        if (rightIsMuted || !isRightConnected) result = leftCurrentVolume;
        if (!leftIsMuted && isLeftConnected && !rightIsMuted && isRightConnected) result = leftCurrentVolume >= rightCurrentVolume ? leftCurrentVolume : rightCurrentVolume;

        return result;
    }
}
