/*
 * Holds the watch connection state for each side as an immutable value with equality over both
 * sides. Either side may be null when no status is known. Trackers rely on this equality to drop
 * repeated identical updates.
 */
using System;

namespace Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;

public sealed class WatchSessionStatus
{
    public WatchSessionStatus(WatchConnectionState? leftConnectionState, WatchConnectionState? rightConnectionState)
    {
        LeftConnectionState = leftConnectionState;
        RightConnectionState = rightConnectionState;
    }

    public WatchConnectionState? LeftConnectionState { get; }
    public WatchConnectionState? RightConnectionState { get; }
    
    public override string ToString()
    { 
        return $"L: {LeftConnectionState} R: {RightConnectionState} #{GetHashCode()}";
    }
    
    public override int GetHashCode()
    {
        return HashCode.Combine(LeftConnectionState, RightConnectionState);
    }
    
    public override bool Equals(object obj)
    {
        if (obj is WatchSessionStatus other)
        {
            // Nullable enum Equals treats two nulls as equal and treats a null as unequal to any
            // state.
            return LeftConnectionState.Equals(other.LeftConnectionState) && 
                   RightConnectionState.Equals(other.RightConnectionState);
        }
        return false;
    }
}
