/*
 * Event reporting the streaming quality value observed on one side.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Quality;

public sealed class StreamingQualityEvent(Side side, StreamingQuality quality) : HiEvent(side)
{
    public StreamingQuality Quality { get; } = quality;
}
