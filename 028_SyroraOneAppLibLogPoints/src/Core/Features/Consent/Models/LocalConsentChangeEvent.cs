/*
 * An anonymous data event for a change of a locally kept consent, holding the consent's type
 * string and new status. The file alias makes ConsentStatus mean the LogPoints contracts enum,
 * which the constructor turns into text.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Consent.Models;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics.Base;
using ConsentStatus = Syrora.OneApp.Lib.LogPoints.Contracts.Features.Consent.Models.ConsentStatus;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.Consent.Models;

[GodzillaDataDictionary(DataSensitivity = Sensitivity.None,
    Purpose = "Changes of the consents kept on the phone",
    ValidFrom = "23H2")]
internal sealed class LocalConsentChangeEvent : AnonymousDataEvent
{
    public LocalConsentChangeEvent(IAnonymousConsentDefinition consentDefinition, string localConsentType, ConsentStatus consentStatus)
        : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.LocalConsentChange, consentDefinition)
    {
        LocalConsentType = localConsentType;
        // The enum is stored by name: ConsentStatus.Granted becomes "Granted", one of the strings
        // the attribute comment lists; an undefined numeric value would store its digits.
        ConsentStatus = consentStatus.ToString();
    }

    [GodzillaDataDictionary(DataSensitivity = Sensitivity.None,
        Purpose = "The local consent that changed",
        ValidFrom = "23H2")]
    public string LocalConsentType { get; }

    [GodzillaDataDictionary(DataSensitivity = Sensitivity.None,
        Purpose = "The consent's new state",
        ValidFrom = "23H2",
        Comment = @"{ ""Unknown"" | ""Granted"" | ""Rejected"" | ""Withdrawn"" | ""None"" }")]
    public string ConsentStatus { get; }
}
