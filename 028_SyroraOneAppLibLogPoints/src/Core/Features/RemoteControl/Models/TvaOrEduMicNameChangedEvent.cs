/*
 * Analytics event with no fields of its own; the event name and consent definition passed to the
 * base are its whole content.
 */
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.RemoteControl.Models;

internal class TvaOrEduMicNameChangedEvent : AnonymousDataEvent
{
    public TvaOrEduMicNameChangedEvent(IAnonymousConsentDefinition consentDefinition)
        : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.TVAOrEduMicNameChanged, consentDefinition) { }
}
