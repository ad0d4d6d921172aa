/*
 * Builds disruption log events by pairing the caller's disruption type, state and trigger with the
 * anonymous-data consent from the injected consent definition provider.
 */
using Syrora.OneApp.Lib.LogPoints.Core.Features.Disruption.Models;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.LogPoints.Core;

internal class LogPointsDataEventFactory : ILogPointsDataEventFactory
{
    private readonly IConsentDefinitionProvider _consentDefinitionProvider;

    public LogPointsDataEventFactory(IConsentDefinitionProvider consentDefinitionProvider)
    {
        _consentDefinitionProvider = consentDefinitionProvider;
    }

    public DisruptionEvent DisruptionEvent(DisruptionType disruptionType, DisruptionState disruptionState, EventTriggeredBy eventTriggeredBy)
    {
        // The consent is read from the provider on every call rather than stored at construction.
        return new DisruptionEvent(_consentDefinitionProvider.AnonymousDataConsent, disruptionType, disruptionState, eventTriggeredBy);
    }
}
