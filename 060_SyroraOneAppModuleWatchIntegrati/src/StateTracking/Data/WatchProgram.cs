/*
 * Pairs the program active on each side with the programs available and gives the trio value
 * equality. Either side may be null. The available programs are compared in order, so the same
 * programs in another order count as a different value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;

public sealed class WatchProgram
{
    public WatchProgram(WatchHearingAidProgram leftProgram, WatchHearingAidProgram rightProgram, IEnumerable<WatchHearingAidProgram> availablePrograms)
    {
        LeftProgram = leftProgram;
        RightProgram = rightProgram;
        // The sequence is stored as passed, not copied, so a lazy enumerable is enumerated again
        // by every GetHashCode, Equals and ToString call.
        AvailablePrograms = availablePrograms;
    }

    public WatchHearingAidProgram LeftProgram { get; }
    public WatchHearingAidProgram RightProgram { get; }
    public IEnumerable<WatchHearingAidProgram> AvailablePrograms { get; }
    
    public override string ToString()
    { 
        return $"L: {LeftProgram?.Name} R: {RightProgram?.Name} A:[{string.Join(", ", AvailablePrograms)}] #{GetHashCode()}";
    }
    
    public override int GetHashCode()
    {
        var hashCode = new HashCode();
        // Available programs are hashed in order, which matches the order-sensitive SequenceEqual
        // in Equals.
        foreach (var availableProgram in AvailablePrograms)
        {
            hashCode.Add(availableProgram);
        }
        hashCode.Add(LeftProgram);
        hashCode.Add(RightProgram);
        return hashCode.ToHashCode();
    }

    public override bool Equals(object obj)
    {
        if (obj is WatchProgram other)
        {
            // With ?. and ??, a null side equals only a null side: null?.Equals(x) gives null, so
            // the check falls back to other.LeftProgram == null.
            return (LeftProgram?.Equals(other.LeftProgram) ?? other.LeftProgram == null) &&
                   (RightProgram?.Equals(other.RightProgram) ?? other.RightProgram == null) && 
                   AvailablePrograms.SequenceEqual(other.AvailablePrograms);
        }
        return false;
    }
}
