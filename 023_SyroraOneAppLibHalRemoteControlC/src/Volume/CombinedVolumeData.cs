/*
 * Immutable record pairing optional main and tinnitus volume data; both default to null when
 * omitted.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;

public sealed record CombinedVolumeData(VolumeData? main = default, VolumeData? tinnitus = default)
{
    public VolumeData? Main { get; } = main;
    public VolumeData? Tinnitus { get; } = tinnitus;
}
