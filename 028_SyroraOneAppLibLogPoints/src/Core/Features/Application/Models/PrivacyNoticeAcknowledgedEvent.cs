/*
 * An anonymous data event for the privacy notice acknowledgement: the base gets the
 * PrivacyNoticeAcknowledged event name and the consent definition, and the event adds one flag,
 * IsRestored. The attributes carry its data dictionary entries.
 */
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.Application.Models;

[GodzillaDataDictionary(DataSensitivity = Sensitivity.None,
    Purpose = "The user acknowledged the privacy notice",
    ValidFrom = "23H2")]
internal sealed class PrivacyNoticeAcknowledgedEvent : AnonymousDataEvent
{
    public PrivacyNoticeAcknowledgedEvent(IAnonymousConsentDefinition consentDefinition, bool isRestored)
        : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.PrivacyNoticeAcknowledged, consentDefinition)
    {
        // Set once here; the property has no setter.
        IsRestored = isRestored;
    }

    [GodzillaDataDictionary(DataSensitivity = Sensitivity.None,
        Purpose = "True when the acknowledgement was restored from an earlier install",
        ValidFrom = "23H2")]
    public bool IsRestored { get; }
}
