/*
 * Allows scanning only when no side of the streaming state is actively streaming and no side is
 * searching for a device stream.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.State;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;

public static class AuracastGeneralStreamingStateExtensions
{
    public static bool IsScanningAllowed(this GeneralStreamingState state)
        => !state.IsAnyStreamingActiveOnAnySide() && !state.IsDeviceStreamingSearchingOnAnySide();
}
