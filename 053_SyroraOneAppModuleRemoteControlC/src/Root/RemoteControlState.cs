namespace Syrora.OneApp.Module.RemoteControl.Core.Root;

/// <summary>
/// What the remote control tab shows: the sound control, or the screen that stands in its way.
/// </summary>
public enum RemoteControlState
{
    NoBluetoothPermission,
    NoBluetoothOff,
    HIsUnpaired,
    IncompatibleUtlServices,
    RemoteControlSoundControl,
    FwUpdateUnfinished,
    FittingRecovery
}
