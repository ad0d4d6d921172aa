/*
 * Event pairing a HiPort with a contracts StreamingState; LegacyEvents maps legacy states into it
 * and uses Other when no name matches.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;

public sealed class HalStreamingState : BaseHiEvent
{
    public HalStreamingState(string hiPort, StreamingState state) : base(hiPort)
    {
        State = state;
    }
    public StreamingState State { get; }
}
