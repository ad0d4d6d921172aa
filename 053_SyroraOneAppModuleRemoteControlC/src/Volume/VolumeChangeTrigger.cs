/*
 * Where a volume change came from: app gestures or quick mute.
 */
namespace Syrora.OneApp.Module.RemoteControl.Core.Volume
{
    public enum VolumeChangeTrigger
    {
        AppTap,
        AppSlide,
        AppLongPress,
        QuickMute
    }
}
