/*
 * Holds an immutable snapshot of the sound booster for the watch: the program it refers to,
 * whether boosting is on and whether it can be used. Equality and hashing cover all three values.
 */
using System;

namespace Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;

public sealed class WatchSoundBooster
{
    public WatchSoundBooster(int? programId, bool isEnabled, bool isAvailable)
    {
        ProgramId = programId;
        IsEnabled = isEnabled;
        IsAvailable = isAvailable;
    }

    public int? ProgramId { get; }
    public bool IsEnabled { get; }
    /// <summary>
    /// IsAvailable and IsEnabled come from separate inputs, so IsEnabled can be true while
    /// IsAvailable is false.
    /// </summary>
    public bool IsAvailable { get; }
    
    public override string ToString()
    { 
        return $"program: {ProgramId} enabled: {IsEnabled} available: {IsAvailable} #{GetHashCode()}";
    }
    
    public override int GetHashCode()
    {
        return HashCode.Combine(ProgramId, IsEnabled, IsAvailable);
    }
    
    public override bool Equals(object obj)
    {
        if (obj is WatchSoundBooster other)
        {
            return ProgramId.Equals(other.ProgramId) && 
                   IsEnabled.Equals(other.IsEnabled) && 
                   IsAvailable.Equals(other.IsAvailable);
        }
        return false;
    }
}
