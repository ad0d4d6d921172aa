/*
 * Each method builds one remote visit event from its arguments and the provider's current
 * AnonymousDataConsent, then passes it straight to TrackEvent. Nothing is kept between calls, so
 * the methods may be called in any order.
 */
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteAssistance;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteAssistance.Models;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Syrora.OneApp.Lib.LogPoints.Core.Features.RemoteAssistance.Models;
using Syrora.OneApp.Lib.User.Contracts.Consent;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.RemoteAssistance;

/// <summary>
/// Sends the remote visit events (started, ended, in-situ, audio/video switches, each side's connection and upload
/// status), each carrying the anonymous-data consent current at call time.
/// </summary>
internal sealed class RemoteAssistanceEventLogger : IRemoteAssistanceEventLogger
{
    private readonly IDataEventAnalytics _godzillaAnalytics;
    private readonly IConsentDefinitionProvider _consentProvider;

    public RemoteAssistanceEventLogger(IDataEventAnalytics godzillaAnalytics, IConsentDefinitionProvider consentProvider)
    {
        _godzillaAnalytics = godzillaAnalytics;
        _consentProvider = consentProvider;
    }

    public void LogVisitStartedEvent() =>
        _godzillaAnalytics.TrackEvent(new RemoteVisitStartedEvent(_consentProvider.AnonymousDataConsent));

    public void LogVisitEndedEvent(EndedBy endedBy) =>
        _godzillaAnalytics.TrackEvent(new RemoteVisitEndedEvent(_consentProvider.AnonymousDataConsent, endedBy));

    /// <summary>
    /// Connection status and upload status share RemoteVisitHiStatusEvent and are told apart only
    /// by the event name. The side is converted with MapToGodzilla, and the status enum is sent as
    /// its member name, so a member named X is sent as the string "X".
    /// </summary>
    public void LogRemoteVisitHiConnectionStatusEvent(HiConnectionStatus hiConnectionStatus, Side side) =>
        _godzillaAnalytics.TrackEvent(new RemoteVisitHiStatusEvent(EventName.RemoteVisitHiConnectionStatus, _consentProvider.AnonymousDataConsent,
            side.MapToGodzilla(), hiConnectionStatus.ToString()));

    /// <summary>
    /// Same shape as the connection status event, under RemoteVisitHiUploadStatus and with the
    /// upload status name.
    /// </summary>
    public void LogRemoteVisitHiUploadStatusEvent(HiUploadStatus hiUploadStatus, Side side) =>
        _godzillaAnalytics.TrackEvent(new RemoteVisitHiStatusEvent(EventName.RemoteVisitHiUploadStatus, _consentProvider.AnonymousDataConsent,
            side.MapToGodzilla(), hiUploadStatus.ToString()));

    public void LogInSituEnteredEvent() =>
        _godzillaAnalytics.TrackEvent(new RemoteVisitInSituEnteredEvent(_consentProvider.AnonymousDataConsent));

    /// <summary>
    /// The button and whether it was turned on are passed through to the event as given.
    /// </summary>
    public void LogVisitAudioVideoSwitchEvent(AudioVideoButton button, bool isTurnedOn) =>
        _godzillaAnalytics.TrackEvent(new RemoteVisitAudioVideoSwitchEvent(_consentProvider.AnonymousDataConsent, button, isTurnedOn));
}
