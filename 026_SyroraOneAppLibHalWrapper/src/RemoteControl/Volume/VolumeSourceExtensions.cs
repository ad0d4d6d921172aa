/*
 * Converts volume sources in both directions between the contracts enum and the two HAL-side
 * enums. Main, Streaming and Tinnitus map one-to-one by name.
 */
using System;
using Syrora.MpHal.LegacyRemoteControlManager;

using VolumeSourceHal = Syrora.MpHal.LegacyRemoteControlManager.VolumeSource;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;
using HalVolumeSource = Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto.HalVolumeSource;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Volume;

public static class VolumeSourceExtensions
{
    /// <summary>
    /// Converts a contracts value to the legacy remote-control manager's enum. Any other value,
    /// such as an undefined integer cast to the enum, throws ArgumentOutOfRangeException instead of
    /// falling back to a default.
    /// </summary>
    public static VolumeSourceHal ToHalModel(this Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.VolumeSource source)
    {
        return source switch
        {
            Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.VolumeSource.Main => VolumeSourceHal.Main,
            Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.VolumeSource.Streaming => VolumeSourceHal.Streaming,
            Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.VolumeSource.Tinnitus => VolumeSourceHal.Tinnitus,
            _ => throw new ArgumentOutOfRangeException(nameof(source), source, null)
        };
    }

    /// <summary>
    /// Converts the reverse way, from the callback DTO enum, with the same three members and the
    /// same exception for any other value.
    /// </summary>
    public static Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.VolumeSource ToRemoteControlVolumeSource(this HalVolumeSource source)
    {
        return source switch
        {
            HalVolumeSource.Main => Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.VolumeSource.Main,
            HalVolumeSource.Streaming => Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.VolumeSource.Streaming,
            HalVolumeSource.Tinnitus => Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume.VolumeSource.Tinnitus,
            _ => throw new ArgumentOutOfRangeException(nameof(source), source, null)
        };
    }
}
