/*
 * Volume control states, pinned to fixed numeric values 0 to 7.
 */
namespace Syrora.OneApp.Module.RemoteControl.Core.Volume;

public enum VolumeControlState
{
    Disconnected = 0,
    Connecting = 1,
    Loading = 2,
    Ready = 3,
    Recovery = 4,
    Disabled = 5,
    Charging = 6,
    FullyCharged = 7
}
