/*
 * Reports an unpaired state derived from the current selection of hearing instruments.
 */
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.AppMessages;

public sealed class HIsUnpairedMessageSource : HIsStatusMessageSource<HIsUnpairedMessage>
{
    public HIsUnpairedMessageSource(ISessionStateTracker sessionStateTracker) : base(sessionStateTracker)
    {
        
    }
    
    /// <summary>
    /// Produces a message only when neither side has a selected instrument; otherwise it yields
    /// null, which is also passed on to observers.
    /// </summary>
    protected override HIsUnpairedMessage Selector(ISessionState state)
        => state.SelectedHearingInstruments.Left is null && state.SelectedHearingInstruments.Right is null
            ? new HIsUnpairedMessage()
            : null;
}
