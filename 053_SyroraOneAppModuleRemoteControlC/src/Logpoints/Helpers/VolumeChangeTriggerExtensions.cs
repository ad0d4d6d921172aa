/*
 * Maps the four volume triggers to mute trigger sources for mute logging; any other value throws
 * ArgumentOutOfRangeException.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;
using Syrora.OneApp.Module.RemoteControl.Core.Volume;

namespace Syrora.OneApp.Module.RemoteControl.Core.Logpoints.Helpers;

public static class VolumeChangeTriggerExtensions
{
    public static MuteTriggerSource ToMuteTriggerSource(this VolumeChangeTrigger volumeChangeTrigger)
    {
        return volumeChangeTrigger switch
        {
            VolumeChangeTrigger.AppSlide => MuteTriggerSource.AppSlide,
            VolumeChangeTrigger.AppTap => MuteTriggerSource.AppTap,
            VolumeChangeTrigger.QuickMute => MuteTriggerSource.AndroidNotificationBar,
            VolumeChangeTrigger.AppLongPress => MuteTriggerSource.AppLongPress,
            _ => throw new ArgumentOutOfRangeException(nameof(volumeChangeTrigger), volumeChangeTrigger, null)
        };
    }
}
