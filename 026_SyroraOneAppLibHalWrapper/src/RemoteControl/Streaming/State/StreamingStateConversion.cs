using GeneralState = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.State.StreamingState;
using InstrumentState = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.StreamingState;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Streaming.State;

/// <summary>
/// The streaming state an instrument reports, as the general streaming state keeps it per side
/// (null stays null: the side is disconnected). An instrument streaming nothing is None: the general state's idle
/// (AudioIdle) counts as streaming (the volume source, the toolbox and the scan check read it so).
/// </summary>
internal static class StreamingStateConversion
{
    public static GeneralState? ToGeneralStreamingState(this InstrumentState? state) => state switch
    {
        null => null,
        InstrumentState.Idle or InstrumentState.PhoneDisconnected => GeneralState.None,
        InstrumentState.ObleSearching => GeneralState.Pairing,
        InstrumentState.ObleStreaming or InstrumentState.AbleStreaming or InstrumentState.AshaStreaming
            or InstrumentState.EbleStreaming => GeneralState.SomethingPlaying,
        InstrumentState.EbleBisSearching => GeneralState.AuracastSearching,
        InstrumentState.EbleBisStreaming => GeneralState.Auracast,
        InstrumentState.PhoneConnected => GeneralState.ConnectingRemote,
        InstrumentState.PhoneStreaming => GeneralState.PhoneCallActive,
        InstrumentState.PhoneConnecting => GeneralState.PhoneCallActiveConnecting,
        _ => GeneralState.None,
    };
}
