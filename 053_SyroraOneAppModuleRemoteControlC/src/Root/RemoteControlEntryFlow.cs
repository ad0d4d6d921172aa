/*
 * Routes each remote control entry point to the flow that handles it. Every method returns the
 * target flow's task unawaited, so any exception from that flow reaches the caller unchanged. The
 * class holds only its injected references and keeps no state between calls. The remote microphone
 * is the one entry without its own flow object; it opens its sheet through the shared bottom sheet
 * flow.
 */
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
    private readonly IStreamingEqualizerFlow _streamingEqualizerFlow;

    public RemoteControlEntryFlow(BottomSheetFlow bottomSheetFlow, IMicEqualizerFlow micEqualizerFlow, StreamingDevicesFlow streamingDevicesFlow,
        IAuracastJoinFlow auracastJoinFlow, IAuracastStateFlow auracastStateFlow, IStreamingEqualizerFlow streamingEqualizerFlow)
    {
        _streamingEqualizerFlow = streamingEqualizerFlow;
        _bottomSheetFlow = bottomSheetFlow;
        _micEqualizerFlow = micEqualizerFlow;
        _streamingDevicesFlow = streamingDevicesFlow;
        _auracastJoinFlow = auracastJoinFlow;
        _auracastStateFlow = auracastStateFlow;
    }

    /// <summary>
    /// The input is forwarded unchanged to the streaming equalizer flow.
    /// </summary>
    public Task StartStreamingEqualiserFlowAsync(StreamingEqualizerViewModelInput input) => _streamingEqualizerFlow.StartAsync(input);

    public Task StartMicEqualiserFlowAsync() => _micEqualizerFlow.StartAsync();

    /// <summary>
    /// Opens RemoteMicrophoneViewModel as a bottom sheet directly.
    /// </summary>
    public Task StartRemoteMicFlowAsync() => _bottomSheetFlow.OpenAsync<RemoteMicrophoneViewModel>();

    public Task StartStreamingDevicesFlowAsync() => _streamingDevicesFlow.StartAsync();

    public Task StartAuracastFlowAsync() => _auracastJoinFlow.StartAsync();

    /// <summary>
    /// Controls go through the state flow, while StartAuracastFlowAsync uses the join flow.
    /// </summary>
    public Task OpenAuracastControlsAsync() => _auracastStateFlow.StartAsync();
}
