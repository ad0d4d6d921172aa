/*
 * Maps the HAL's volume source onto the wrapper's own enum, name for name. Any other value throws
 * ArgumentOutOfRangeException, so a new HAL source needs a case here.
 */
using Syrora.MpHal.LegacyRemoteControlManager;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;

public static class HalVolumeSourceExtensions
{
    public static HalVolumeSource ToOneAppHalModel(this VolumeSource source)
    {
        return source switch
        {
            VolumeSource.Main => HalVolumeSource.Main,
            VolumeSource.Streaming => HalVolumeSource.Streaming,
            VolumeSource.Tinnitus => HalVolumeSource.Tinnitus,
            _ => throw new ArgumentOutOfRangeException(nameof(source), source, null)
        };
    }
}
