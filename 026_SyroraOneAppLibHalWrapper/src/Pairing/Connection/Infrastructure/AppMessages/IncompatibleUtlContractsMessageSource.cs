/*
 * Turns IncompatibleStatus session status into IncompatibleUtlContractsMessage, relying on
 * ConnectionStatusMessageSource for the subscription logic.
 */
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.AppMessages;

public sealed class IncompatibleUtlContractsMessageSource : ConnectionStatusMessageSource<IncompatibleUtlContractsMessage, IncompatibleStatus>
{
    public IncompatibleUtlContractsMessageSource(ISessionStateTracker sessionStateTracker) : base(sessionStateTracker)
    {
        
    }
    
    /// <summary>
    /// The left and right nullable flags go into the message unchanged, so null stays distinct from
    /// false.
    /// </summary>
    protected override IncompatibleUtlContractsMessage CreateMessage(bool? left, bool? right) => new(left, right);
}
