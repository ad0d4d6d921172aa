/*
 * Turns FwUpdateUnfinished session status into FwUpdateUnfinishedMessage, relying on
 * ConnectionStatusMessageSource for the subscription logic.
 */
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.AppMessages;

public sealed class FwUpdateUnfinishedMessageSource : ConnectionStatusMessageSource<FwUpdateUnfinishedMessage, FwUpdateUnfinished>
{
    public FwUpdateUnfinishedMessageSource(ISessionStateTracker sessionStateTracker) : base(sessionStateTracker)
    {
        
    }
    
    /// <summary>
    /// The two nullable flags, left and right, go into the message unchanged; null is kept distinct
    /// from false.
    /// </summary>
    protected override FwUpdateUnfinishedMessage CreateMessage(bool? left, bool? right) => new(left, right);
}
