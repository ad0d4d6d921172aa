/*
 * Records whether a user was logged in when the event was created, as an anonymous analytics
 * event. It uses a block-scoped namespace, but otherwise follows the same pattern as the other
 * events: the base gets the fixed event name and consent, and the flag is stored read-only.
 */
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.User.Models
{
    [GodzillaDataDictionary(DataSensitivity = Sensitivity.Low,
                        Purpose = "Checking the number of logged in users",
                        ValidFrom = "23H2")]
    internal sealed class UserLoggedInEvent : AnonymousDataEvent
    {
        public UserLoggedInEvent(IAnonymousConsentDefinition consentDefinition, bool userLoggedIn) : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.UserLoggedIn, consentDefinition)
        {
            // The flag is taken as given. This class does not check login state itself.
            UserLoggedIn = userLoggedIn;
        }

        [GodzillaDataDictionary(DataSensitivity = Sensitivity.Low,
            Purpose = "Informs if user was logged in during this event",
            ValidFrom = "23H2")]
        public bool UserLoggedIn { get; }
    }
}
