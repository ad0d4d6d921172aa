/*
 * Turns ConnectingStatus session status into HIsDetectingLongRunningMessage, and is the only
 * source here that overrides the base status predicate.
 */
using System;
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.AppMessages;

public sealed class HIsDetectingLongRunningMessageSource : ConnectionStatusMessageSource<HIsDetectingLongRunningMessage, ConnectingStatus>
{
    public HIsDetectingLongRunningMessageSource(ISessionStateTracker sessionStateTracker) : base(sessionStateTracker)
    {
        
    }
    
    /// <summary>
    /// Only statuses whose Progress is Detecting count, so any other connecting progress value does
    /// not satisfy this predicate.
    /// </summary>
    protected override Func<ConnectingStatus, bool> StatusPredicate => status => status.Progress == ConnectingProgress.Detecting;
    
    /// <summary>
    /// Left and right flags pass through unchanged, nulls included.
    /// </summary>
    protected override HIsDetectingLongRunningMessage CreateMessage(bool? left, bool? right) => new(left, right);
}
