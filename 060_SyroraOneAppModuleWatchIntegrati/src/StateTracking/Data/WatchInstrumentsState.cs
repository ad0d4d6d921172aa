/*
 * Records which sides have a selected hearing instrument, plus a HasAnyHi flag, as an immutable
 * value with equality over all three fields. An internal extension builds it from a session state
 * by reading that state's SelectedHearingInstruments.
 */
using System;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;

namespace Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Data;

public sealed class WatchInstrumentsState
{
    public WatchInstrumentsState(bool leftPaired, bool rightPaired, bool hasAnyHi)
    {
        LeftPaired = leftPaired;
        RightPaired = rightPaired;
        HasAnyHi = hasAnyHi;
    }
    
    public bool LeftPaired { get; }
    public bool RightPaired { get; }
    public bool HasAnyHi { get; }

    public override string ToString()
    { 
        return $"Left paired: {LeftPaired} Right paired: {RightPaired} HasAnyHi: {HasAnyHi} #{GetHashCode()}";
    }
    
    public override int GetHashCode()
    {
        return HashCode.Combine(LeftPaired, RightPaired, HasAnyHi);
    }

    public override bool Equals(object obj)
    {
        if (obj is WatchInstrumentsState other)
        {
            return LeftPaired.Equals(other.LeftPaired) && 
                   RightPaired.Equals(other.RightPaired) && 
                   HasAnyHi.Equals(other.HasAnyHi);
        }
        return false;
    }
}

/// <summary>
/// Internal, so only this assembly builds the value from a session state.
/// </summary>
internal static class WatchInstrumentsStateExtension
{
    public static WatchInstrumentsState ToWatchInstrumentsState(this ISessionState state)
    {
        // A side counts as paired whenever its instrument reference is non-null. HasAnyHi is
        // copied as is rather than worked out from the two sides, so it can disagree with them if
        // the source disagrees.
        return new WatchInstrumentsState(
            state.SelectedHearingInstruments.Left != null, 
            state.SelectedHearingInstruments.Right != null, 
            state.SelectedHearingInstruments.HasAnyHi);
    }
}
