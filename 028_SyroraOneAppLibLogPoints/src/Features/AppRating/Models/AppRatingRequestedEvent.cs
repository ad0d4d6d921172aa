/*
 * Defines an anonymous analytics event with no data of its own. It only passes the
 * AppRatingPromptRequested event name and the consent definition to its base.
 */
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Features.AppRating.Models;

internal sealed class AppRatingRequestedEvent : AnonymousDataEvent
{
    public AppRatingRequestedEvent(IAnonymousConsentDefinition consentDefinition) : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.AppRatingPromptRequested, consentDefinition)
    {
    }
}
