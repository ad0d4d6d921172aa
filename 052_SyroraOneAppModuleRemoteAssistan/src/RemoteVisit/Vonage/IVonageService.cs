/*
 * Declares a video-session service that is set up from an API key, session id and user token, is
 * told the camera and microphone permissions, and can be started and ended.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.Vonage;

public interface IVonageService
{
    bool IsVideoPublishingEnabled { get; set; }
    bool IsAudioPublishingEnabled { get; set; }
    bool IsVideoSubscriptionEnabled { get; set; }
    bool IsAudioSubscriptionEnabled { get; set; }
    IObservable<bool> IsReconnecting { get; }
    void Initialize(string apiKey, string sessionId, string userToken);
    void SetPermissions(bool hasCameraPermission, bool hasAudioPermission);
    bool IsSessionStarted { get; }
    /// <summary>
    /// Reports success as a bool rather than throwing on a failed start.
    /// </summary>
    Task<bool> TryStartSessionAsync();
    Task EndSession();
    /// <summary>
    /// Signal publisher or subscriber changes without carrying any data.
    /// </summary>
    IObservable<Unit> PublisherUpdated { get; }
    IObservable<Unit> SubscriberUpdated { get; }
}
