/*
 * Builds one pairing event per call and hands it to IDataEventAnalytics.TrackEvent. Each event is
 * given the provider's AnonymousDataConsent read at that moment, so it carries whatever the
 * provider returns at that call.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Pairing;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Pairing.Models;
using Syrora.OneApp.Lib.LogPoints.Core.Features.Pairing.Models;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.Pairing;

/// <summary>
/// Turns the pairing session's start, resumption and completion into anonymous analytics events.
/// </summary>
internal sealed class PairingEventLogger : IPairingEventLogger
{
    private readonly IDataEventAnalytics _godzillaAnalytics;
    private readonly IConsentDefinitionProvider _consentProvider;

    public PairingEventLogger(IDataEventAnalytics godzillaAnalytics, IConsentDefinitionProvider consentProvider)
    {
        _godzillaAnalytics = godzillaAnalytics;
        _consentProvider = consentProvider;
    }

    /// <summary>
    /// Start and resume produce separate event types with no payload beyond the consent.
    /// </summary>
    public void LogPairingSessionStartedEvent() =>
        _godzillaAnalytics.TrackEvent(new PairingSessionStartedEvent(_consentProvider.AnonymousDataConsent));

    public void LogPairingSessionResumedEvent() =>
        _godzillaAnalytics.TrackEvent(new PairingSessionResumedEvent(_consentProvider.AnonymousDataConsent));

    /// <summary>
    /// Both statuses are passed through unchanged, and the event stores left and right in that
    /// order.
    /// </summary>
    public void LogPairingSessionCompletedEvent(GodzillaHiStatus leftHiStatus, GodzillaHiStatus rightHiStatus) =>
        _godzillaAnalytics.TrackEvent(new PairingSessionCompletedEvent(_consentProvider.AnonymousDataConsent, leftHiStatus, rightHiStatus));
}
