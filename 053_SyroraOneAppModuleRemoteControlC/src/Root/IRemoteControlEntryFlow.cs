/*
 * Entry points that open each remote control feature: the two equalizers, remote microphone,
 * streaming devices, Auracast joining and Auracast controls.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Streaming;

namespace Syrora.OneApp.Module.RemoteControl.Core.Root;

/// <summary>
/// Opens the remote control's sheets and flows.
/// </summary>
public interface IRemoteControlEntryFlow
{
    Task StartStreamingEqualiserFlowAsync(StreamingEqualizerViewModelInput input);

    Task StartMicEqualiserFlowAsync();

    Task StartRemoteMicFlowAsync();

    Task StartStreamingDevicesFlowAsync();

    Task StartAuracastFlowAsync();

    Task OpenAuracastControlsAsync();
}
