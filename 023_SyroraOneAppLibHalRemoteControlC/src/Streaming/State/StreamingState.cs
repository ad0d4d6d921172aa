namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.State;

/// <summary>
/// The Streaming State, combined from the API provided StreamingState and StreamingSource
/// </summary>
public enum StreamingState
{
    /// <summary>
    /// A nullable StreamingState that is null matches none of the checks below, so every extension
    /// returns false for it.
    /// </summary>
    None = 0,
    Pairing = 1,
    ConnectingStreamDevice = 2,
    AudioIdle = 3,
    Setup = 4,
    ConnectingRemote = 5,
    PhoneCallActive = 6,
    PhoneCallActiveConnecting = 7,
    SomethingPlaying = 8,
    SomethingPlayingConnecting = 9,
    ConnectionError = 10,
    Auracast = 11,
    AuracastSearching = 12,
    AuracastIdle = 13
}

/// <summary>
/// Defines the Extensions for the <see cref="StreamingState"/> type
/// </summary>
public static class StreamingStateExtensions
{
    /// <summary>
    /// Return if Streaming is idle
    /// </summary>
    /// <param name="state"></param>
    /// <returns>True if streaming is idle, false otherwise</returns>
    public static bool IsStreamingIdle(this StreamingState? state) => state is StreamingState.AudioIdle or StreamingState.SomethingPlaying;

    /// <summary>
    /// Returns true if <paramref name="state"/> is StreamingState.Setup, false otherwise
    /// </summary>
    /// <param name="state">Streaming state</param>
    /// <returns></returns>
    public static bool IsSetupPhase(this StreamingState? state) => state == StreamingState.Setup;

    /// <summary>
    /// Return if streaming is loading
    /// </summary>
    /// <param name="state"></param>
    /// <returns>True if streaming is loading, false otherwise</returns>
    public static bool IsLoading(this StreamingState? state) =>
        state.IsDeviceStreamingActive() || state.IsPhoneStreamingActive() || state.IsAuracastStreamingActive();

    /// <summary>
    /// Return true if the state is in any of the known streaming states, false otherwise
    /// </summary>
    /// <param name="state">The streaming state</param>
    /// <returns>True if in streaming state, false otherwise</returns>
    public static bool IsAnyStreamingActive(this StreamingState? state) =>
        state.IsAuracastStreamingActive() || state.IsDeviceStreamingActive() || state.IsDeviceStreamingSearching() ||
        state.IsPhoneStreamingActive() || state.IsStreamingIdle();


    public static bool IsConnectionError(this StreamingState? state) => state == StreamingState.ConnectionError;

    /// <summary>
    /// Returns true if the state is any of the ones where streaming is active on the device, false otherwise
    /// </summary>
    /// <param name="state">The streaming state</param>
    /// <returns>True if streaming via device is active, false otherwise</returns>
    public static bool IsDeviceStreamingActive(this StreamingState? state) => state is StreamingState.ConnectingStreamDevice or StreamingState.SomethingPlaying
        or StreamingState.SomethingPlayingConnecting or StreamingState.PhoneCallActiveConnecting;

    /// <summary>
    /// Returns true if the state is any of the ones where streaming search is active on the device, false otherwise
    /// </summary>
    /// <param name="state">The streaming state</param>
    /// <returns>True if streaming search via device is active, false otherwise</returns>
    public static bool IsDeviceStreamingSearching(this StreamingState? state) => state is StreamingState.Pairing;

    /// <summary>
    /// Returns true if the state is any of the ones where streaming is active on the phone, false otherwise
    /// </summary>
    /// <param name="state">The streaming state</param>
    /// <returns>True if streaming via phone is active, false otherwise</returns>
    public static bool IsPhoneStreamingActive(this StreamingState? state) => state is StreamingState.PhoneCallActive
        or StreamingState.PhoneCallActiveConnecting or StreamingState.ConnectingRemote;

    /// <summary>
    /// Returns true if the state is any of the ones where streaming is active on Auracast, false otherwise
    /// </summary>
    /// <param name="state">The streaming state</param>
    /// <returns>True if streaming via Auracast is active, false otherwise</returns>
    public static bool IsAuracastStreamingActive(this StreamingState? state) => state is StreamingState.Auracast or StreamingState.AuracastSearching;

    /// <summary>
    /// Returns true if the state is any of the ones where Auracast search is active, false otherwise
    /// </summary>
    /// <param name="state">The streaming state</param>
    /// <returns>True if Auracast search is active, false otherwise</returns>
    public static bool IsAuracastSearchingActive(this StreamingState? state) => state is StreamingState.AuracastSearching;
}
