/*
 * Event that reports one side's StreamingState, so consumers can filter it by side with OfSide.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming
{
    public sealed class StreamingStateEvent : HiEvent
    {
        public StreamingStateEvent(
            Side side,
            StreamingState state) : base(side)
        {
            State = state;
        }

        public StreamingState State { get; }
    }
}
