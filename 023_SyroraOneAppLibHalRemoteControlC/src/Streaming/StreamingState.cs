namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming;

/// <summary>
/// Current streaming mode of the aids; Other covers every mode not listed here.
/// </summary>
public enum StreamingState
{
    Idle,

    ObleSearching,
    ObleStreaming,

    AbleStreaming,
    AshaStreaming,

    EbleStreaming,

    // Bis  State
    EbleBisSearching,
    EbleBisStreaming,

    // Phone State
    PhoneConnected,
    PhoneStreaming,
    PhoneDisconnected,
    PhoneConnecting,

    // Common Streaming State
    Other,

    // The streamer the aids take the stream from
    PhoneStreamer,
    RemoteStreamer,
    AuracastStreamer,
    AuracastWatchStreamer
}
