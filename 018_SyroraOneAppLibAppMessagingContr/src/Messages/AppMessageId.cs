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
    AP4NoAnswerOrNoAvailability,
    HiReconnectionError = 20,
    // Firmware update (061): the alert bar's open-update interaction, the mute warnings and a hearing aid on the wrong side.
    ControlMessageAppOpenUpdate,
    HIsOnMuteWarning,
    HIsOnMuteWarningTomorrow,
    HiAtWrongSideOrder,
    // Troubleshooting (058): the pair-again step's start-pairing call to action.
    StartPairingDirect_CallToAction
}
