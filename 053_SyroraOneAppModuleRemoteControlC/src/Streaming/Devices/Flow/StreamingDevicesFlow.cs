using Syrora.OneApp.Module.RemoteControl.Core.Common;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices.Flow;

/// <summary>
/// The streaming devices sheet and the pages it opens; cleaning up closes them.
/// </summary>
internal sealed class StreamingDevicesFlow : IStreamingDevicesFlow
{
    private readonly BottomSheetFlow _bottomSheetFlow;

    public StreamingDevicesFlow(BottomSheetFlow bottomSheetFlow)
    {
        _bottomSheetFlow = bottomSheetFlow;
    }

    public Task StartAsync() => _bottomSheetFlow.OpenAsync<StreamingDevicesViewModel>();

    public Task CleanupAsync() => _bottomSheetFlow.CleanupAsync();
}
