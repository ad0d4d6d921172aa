namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.State;

public interface IRefreshStreamingStateManager
{
    /// <summary>
    /// Refresh the current streaming state and quality. Update callbacks:
    /// - TonesStreamingState == IsStreamingTone
    /// - StreamingState == GetStreamingState
    /// - StreamingQuality == GetStreamingQuality
    /// </summary>
    Task Refresh();
}
