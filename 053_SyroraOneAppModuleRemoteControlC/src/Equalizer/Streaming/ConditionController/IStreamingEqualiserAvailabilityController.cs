/*
 * Decides whether the streaming equalizer is available for a hearing aid program; both streaming
 * states are optional and default to null when omitted.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.State;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices;

namespace Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Streaming.ConditionController;

public interface IStreamingEqualiserAvailabilityController
{
    bool IsStreamingEqualizerAvailable(HearingAidProgram program, StreamingDevicesState? streamingDevicesState = null, GeneralStreamingState? generalStreamingState = null);
}
