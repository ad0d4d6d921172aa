/*
 * Immutable event carrying, for the instrument at the given port, the volume ranges of its three
 * volume sources, main, tinnitus and streaming, in that constructor order.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;

public sealed class HalVolumeRanges : BaseHiEvent
{
    public HalVolumeRanges(
        string hiPort,
        VolumeRanges mainRanges,
        VolumeRanges tinnitusRanges,
        VolumeRanges streamingRanges
    )
        : base(hiPort)
    {
        MainRanges = mainRanges;
        TinnitusRanges = tinnitusRanges;
        StreamingRanges = streamingRanges;
    }

    public VolumeRanges MainRanges { get; }

    public VolumeRanges TinnitusRanges { get; }

    public VolumeRanges StreamingRanges { get; }
}
