namespace Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;

/// <summary>
/// The names of the app's analytics events; the logged name is the app's namespace followed by the
/// member name, so renaming a member renames the event.
/// </summary>
internal enum EventName
{
    ActiveTVAOrEduMicChanged,
    AppRatingPromptRequested,
    ApplicationPerformance,
    BasicSoundToolsUsage,
    BoosterState,
    ConnectionProcessCompleted,
    ConsumerSupportEmailClicked,
    DetectionProcessCompleted,
    DisconnectedVolumeSliderTapped,
    Disruption,
    HearingFitnessInaccurateData,
    HearingFitnessWearTimeGoal,
    HiCommunicationError,
    HiConnected,
    HiConnectionLost,
    LocalConsentChange,
    MicrophoneEqualizerUsage,
    MultipleTVAOrEduMicList,
    NotificationFrequencyOfRepetitiveDisconnectionsChanged,
    NotificationRequested,
    PairingSessionResumed,
    PairingSessionStarted,
    PersistentVolumeControlChanged,
    PrivacyNoticeAcknowledged,
    RemoteVisitInSituEntered,
    RemoteVisitStarted,
    ScreenEntrance,
    SystemNotificationClicked,
    TVAOrEduMicNameChanged,
    TapCallControlState,
    Theme,
    TinnitusModulationChanged,
    TinnitusModulationState,
    UserLoggedIn,
    WatchAction,
    WatchAppInstalled,
    WatchAvailable,
    iPhoneMicState,
    PairingSessionCompleted,
}
