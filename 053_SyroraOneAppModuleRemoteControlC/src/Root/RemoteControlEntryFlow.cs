using Syrora.OneApp.Module.RemoteControl.Core.Auracast;
using Syrora.OneApp.Module.RemoteControl.Core.Common;
using Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Microphone;
using Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Streaming;
using Syrora.OneApp.Module.RemoteControl.Core.RemoteMicrophone;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices.Flow;

namespace Syrora.OneApp.Module.RemoteControl.Core.Root;

/// <summary>
/// Opens the remote control's sheets and flows for the toolbox entries.
/// </summary>
internal sealed class RemoteControlEntryFlow : IRemoteControlEntryFlow
{
    private readonly BottomSheetFlow _bottomSheetFlow;
    private readonly IMicEqualizerFlow _micEqualizerFlow;
    private readonly StreamingDevicesFlow _streamingDevicesFlow;
    private readonly IAuracastJoinFlow _auracastJoinFlow;
    private readonly IAuracastStateFlow _auracastStateFlow;

    public RemoteControlEntryFlow(BottomSheetFlow bottomSheetFlow, IMicEqualizerFlow micEqualizerFlow, StreamingDevicesFlow streamingDevicesFlow,
        IAuracastJoinFlow auracastJoinFlow, IAuracastStateFlow auracastStateFlow)
    {
        _bottomSheetFlow = bottomSheetFlow;
        _micEqualizerFlow = micEqualizerFlow;
        _streamingDevicesFlow = streamingDevicesFlow;
        _auracastJoinFlow = auracastJoinFlow;
        _auracastStateFlow = auracastStateFlow;
    }

    /// <summary>
    /// The streaming equaliser flow (StreamingEqualizerFlow) is not in the build: it needs an instrument generation
    /// check no contract answers.
    /// </summary>
    public Task StartStreamingEqualiserFlowAsync(StreamingEqualizerViewModelInput input) =>
        Task.FromException(new NotSupportedException("The streaming equaliser flow is not in the build."));

    public Task StartMicEqualiserFlowAsync() => _micEqualizerFlow.StartAsync();

    public Task StartRemoteMicFlowAsync() => _bottomSheetFlow.OpenAsync<RemoteMicrophoneViewModel>();

    public Task StartStreamingDevicesFlowAsync() => _streamingDevicesFlow.StartAsync();

    public Task StartAuracastFlowAsync() => _auracastJoinFlow.StartAsync();

    public Task OpenAuracastControlsAsync() => _auracastStateFlow.StartAsync();
}
