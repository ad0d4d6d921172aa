/*
 * Event pairing a HiPort with a StreamingQuality value from the remote control contracts, fixed at
 * construction.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Quality;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;

public sealed class HalStreamingQuality : BaseHiEvent
{
    public HalStreamingQuality(string port, StreamingQuality quality) : base(port)
    {
        Quality = quality;
    }
    
    public StreamingQuality Quality { get; }
}
