namespace Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

/// <summary>
/// Id lookups compare these values, so a message is found only through the member its Id property
/// returns.
/// </summary>
public enum AppMessageId
{
    HIsUnpaired,
    HIsDisconnected,
    HIsDetecting,
    HIsDetectingLongRunning,
    HIsConnecting,
    HIsConnected,
    HIsActivated,
    HIsFittingRecovery,
    FwUpdateUnfinished,
    IncompatibleUtl,
    HIsCharging,
    HIsCharged,
    AppSentToBackground,
    NoBluetoothPermission,
    BluetoothOff,
    NetworkDisconnected,
    HcpNetworkDisconnected,
    RemoteVisitInProgress,
    AlertBar_UpdateAppRecommended,
    AP4NoAnswerOrNoAvailability
}
