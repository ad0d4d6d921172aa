using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;

namespace Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;

/// <summary>
/// The alert orders the screens use; a message earlier in the list wins the alert bar.
/// </summary>
public sealed partial class AlertPriorities
{
    /// <summary>Phone problems first, then the hearing instruments' state.</summary>
    public static AlertPriorities Default { get; } = new(new[]
    {
        AppMessageId.NoBluetoothPermission,
        AppMessageId.BluetoothOff,
        AppMessageId.NetworkDisconnected,
        AppMessageId.HcpNetworkDisconnected,
        AppMessageId.RemoteVisitInProgress,
        AppMessageId.IncompatibleUtl,
        AppMessageId.FwUpdateUnfinished,
        AppMessageId.HIsFittingRecovery,
        AppMessageId.HIsUnpaired,
        AppMessageId.HIsDisconnected,
        AppMessageId.HIsDetectingLongRunning,
        AppMessageId.HIsDetecting,
        AppMessageId.HIsConnecting,
        AppMessageId.HIsCharging,
        AppMessageId.HIsCharged,
        AppMessageId.HIsConnected,
        AppMessageId.HIsActivated,
        AppMessageId.AppSentToBackground
    });

    /// <summary>The default order without the hearing instruments' connection messages.</summary>
    public static AlertPriorities WithoutConnectionMessages { get; } = new(Default.Where(id => id is not (
        AppMessageId.HIsUnpaired or AppMessageId.HIsDisconnected or AppMessageId.HIsDetectingLongRunning
        or AppMessageId.HIsDetecting or AppMessageId.HIsConnecting or AppMessageId.HIsConnected
        or AppMessageId.HIsActivated)).ToArray());

    /// <summary>During a firmware update: what stops the update.</summary>
    public static AlertPriorities WfuPriorities { get; } = new(new[]
    {
        AppMessageId.NoBluetoothPermission,
        AppMessageId.BluetoothOff,
        AppMessageId.NetworkDisconnected,
        AppMessageId.HIsDisconnected,
        AppMessageId.HIsCharging
    });
}
