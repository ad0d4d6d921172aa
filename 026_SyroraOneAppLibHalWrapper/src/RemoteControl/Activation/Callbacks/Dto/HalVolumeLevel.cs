/*
 * Immutable event reporting the volume level of one volume source on the instrument at the given
 * port.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;

public sealed class HalVolumeLevel : BaseHiEvent
{
    public HalVolumeLevel(string hiPort, int level, HalVolumeSource halVolumeSource)
        : base(hiPort)
    {
        Level = level;
        HalVolumeSource = halVolumeSource;
    }

    public int Level { get; }

    public HalVolumeSource HalVolumeSource { get; }
}
