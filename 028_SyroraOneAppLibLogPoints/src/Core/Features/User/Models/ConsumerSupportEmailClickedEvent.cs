/*
 * Records that the consumer-support email action was used, and whether phone logs were attached at
 * that moment. The base event receives the fixed event name and the consent, and the flag is
 * stored read-only.
 */
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.User.Contracts.Consent;
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.User.Models;

[GodzillaDataDictionary(DataSensitivity = Sensitivity.Low, Purpose = "App performance monitoring", ValidFrom = "23H1+")]
internal sealed class ConsumerSupportEmailClickedEvent : AnonymousDataEvent
{
    public ConsumerSupportEmailClickedEvent(IAnonymousConsentDefinition consentDefinition, bool logsAttached) : base(global::Syrora.OneApp.Lib.LogPoints.Core.BaseEvents.EventName.ConsumerSupportEmailClicked, consentDefinition)
    {
        LogsAttached = logsAttached;
    }

    public override Version EventVersion => new(1, 1, 0, 0);

    [GodzillaDataDictionary(DataSensitivity = Sensitivity.Low,
            Purpose = "Informs if logs from the phone have been attached to the email",
            ValidFrom = "23H1+",
            Comment = $"User can still manually delete logs from the email attachment")]
    public bool LogsAttached { get; }
}
