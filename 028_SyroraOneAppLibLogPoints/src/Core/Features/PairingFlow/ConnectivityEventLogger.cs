/*
 * Turns connectivity and pairing outcomes into anonymous analytics events and passes each to the
 * event analytics sink. Every event is built with the provider's anonymous data consent, and no
 * method here checks consent status before tracking. Only the connected event looks up the
 * instrument, using the session tracker's current state at call time.
 */
using System;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Connectivity;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.Pairing.Models;
using Syrora.OneApp.Lib.LogPoints.Core.Features.Connectivity.Models;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.PairingFlow;

internal sealed class ConnectivityEventLogger : IConnectivityEventLogger
{
    private readonly IDataEventAnalytics _godzillaAnalytics;
    private readonly IConsentDefinitionProvider _consentProvider;
    private readonly ISessionStateTracker _sessionStateTracker;

    public ConnectivityEventLogger(IDataEventAnalytics godzillaAnalytics, IConsentDefinitionProvider consentProvider, ISessionStateTracker sessionStateTracker)
    {
        _godzillaAnalytics = godzillaAnalytics;
        _consentProvider = consentProvider;
        _sessionStateTracker = sessionStateTracker;
    }

    public void LogHiConnectedEvent(Side side, TimeSpan? reconnectionDuration)
    {
        // If the current session state has no instrument on that side, nothing is tracked.
        IHearingInstrument? hearingInstrument = _sessionStateTracker.CurrentState.GetHiBySide(side);

        if (hearingInstrument != null)
        {
            var hiConnectedEvent = new HiConnectedEvent(_consentProvider.AnonymousDataConsent, hearingInstrument, reconnectionDuration);
            _godzillaAnalytics.TrackEvent(hiConnectedEvent);
        }
    }

    public void LogHiConnectionLostEvent(Side? side)
    {
        // The side is mapped only when present; a null side produces an event without one.
        var hiConnectionLostEvent = new HiConnectionLostEvent(_consentProvider.AnonymousDataConsent, side?.MapToGodzilla());
        _godzillaAnalytics.TrackEvent(hiConnectionLostEvent);
    }

    public void LogDetectionProcessCompletedEvent(bool processResult, TimeSpan duration)
    {
        var detectionProcessCompletedEvent = new DetectionProcessCompletedEvent(_consentProvider.AnonymousDataConsent, processResult, duration);
        _godzillaAnalytics.TrackEvent(detectionProcessCompletedEvent);
    }

    public void LogConnectionProcessCompletedEvent(GodzillaHiStatus leftHiStatus, GodzillaHiStatus rightHiStatus, TimeSpan duration)
    {
        var connectionProcessCompletedEvent = new ConnectionProcessCompletedEvent(_consentProvider.AnonymousDataConsent, leftHiStatus, rightHiStatus, duration);
        _godzillaAnalytics.TrackEvent(connectionProcessCompletedEvent);
    }

    public void LogHiCommunicationErrorEvent(Side? side, string? errorId, string? infoMessage, bool isRecoverable)
    {
        // A missing error id becomes Unknown and a missing info message becomes empty, so neither
        // reaches the event as null.
        var hiCommunicationErrorEvent = new HiCommunicationErrorEvent(_consentProvider.AnonymousDataConsent, side?.MapToGodzilla(), errorId ?? "Unknown", infoMessage ?? string.Empty, isRecoverable);
        _godzillaAnalytics.TrackEvent(hiCommunicationErrorEvent);
    }
}
