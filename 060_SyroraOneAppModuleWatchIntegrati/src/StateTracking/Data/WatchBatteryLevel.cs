/*
 * Holds the left and right battery levels, either of which may be null, as an immutable value with
 * equality, so two instances with the same pair compare equal and hash alike.
 */
using System;

namespace Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;

public sealed class WatchBatteryLevel
{
    public WatchBatteryLevel(int? leftBatteryLevel, int? rightBatteryLevel)
    {
        LeftBatteryLevel = leftBatteryLevel;
        RightBatteryLevel = rightBatteryLevel;
    }

    public int? LeftBatteryLevel { get; }
    public int? RightBatteryLevel { get; }

    public override string ToString()
    { 
        // The hash suffix lets log lines show when two instances carry equal values.
        return $"L: {LeftBatteryLevel} R:{RightBatteryLevel} #{GetHashCode()}";
    }
    
    public override int GetHashCode()
    {
        return HashCode.Combine(LeftBatteryLevel, RightBatteryLevel);
    }

    public override bool Equals(object obj)
    {
        if (obj is WatchBatteryLevel other)
        {
            // Nullable Equals treats two nulls as equal, so (null, 40) equals (null, 40).
            return LeftBatteryLevel.Equals(other.LeftBatteryLevel) && 
                   RightBatteryLevel.Equals(other.RightBatteryLevel);
        }
        return false;
    }
}
