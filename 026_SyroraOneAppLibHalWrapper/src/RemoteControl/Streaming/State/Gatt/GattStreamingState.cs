/*
 * Idle is 4, not 0, so default(GattStreamingState) is ObleSearching.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.State.Gatt;

public enum GattStreamingState
{
    ObleSearching = 0,
    ObleStreaming = 1,
    AbleStreaming = 2,
    AshaStreaming = 3,
    Idle = 4
}
