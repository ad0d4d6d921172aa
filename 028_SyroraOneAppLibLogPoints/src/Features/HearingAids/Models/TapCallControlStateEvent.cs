/*
 * Anonymous-data analytics event recording whether the end-user device is compatible and the tap
 * call control state. Both values are set once in the constructor and read back through get-only
 * properties.
 */
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;

namespace Syrora.OneApp.Lib.LogPoints.Features.HearingAids.Models;

internal sealed class TapCallControlStateEvent : AnonymousDataEvent
{
    private bool _compatibleEndUserDevice;
    private TapCallControlState _tapCallControlState;

    /// <summary>
    /// Passes the TapCallControlState event name and the consent definition to the base class, then
    /// stores both values as given, without checks.
    /// </summary>
    public TapCallControlStateEvent(IAnonymousConsentDefinition consentDefinition, bool compatibleEndUserDevice, TapCallControlState tapCallControlState) :
        base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.TapCallControlState, consentDefinition)
    {
        this._compatibleEndUserDevice = compatibleEndUserDevice;
        this._tapCallControlState = tapCallControlState;
    }

    public bool CompatibleEndUserDevice => this._compatibleEndUserDevice;
    public TapCallControlState TapCallControlState => this._tapCallControlState;
}
