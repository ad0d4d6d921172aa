namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming
{
    public static class StreamingStateExtensions
    {
        /// <summary>
        /// Returns true when any of the device, phone or Auracast checks holds; a null state makes
        /// all three false.
        /// </summary>
        public static bool IsAnyStreamingActive(this StreamingState? state)
        {
            return state.IsDeviceStreamingActive() ||
                   state.IsPhoneStreamingActive()  ||
                   state.IsAuracastStreamingActive();
        }

        /// <summary>
        /// Null state counts as not active.
        /// </summary>
        public static bool IsDeviceStreamingActive(this StreamingState? state) =>
            state.HasValue &&
            state.GetValueOrDefault() == StreamingState.ObleStreaming;

        /// <summary>
        ///     Source can be different from On/Off mode. <br/>
        ///     <br/>
        ///     <see cref="StreamingState.PhoneConnected"/>   -> source is off <br/>
        ///     <see cref="StreamingState.PhoneStreaming"/>   -> source is on  <br/>
        ///     <see cref="StreamingState.PhoneDisconnected"/>-> source is off <br/>
        ///     <see cref="StreamingState.PhoneConnecting"/>  -> source is on  <br/>
        ///     <see cref="StreamingState.Other"/>            -> source is on  <br/>
        ///     <br/>
        /// </summary>
        public static bool IsPhoneStreamingActive(this StreamingState? state) =>
            state is StreamingState.Other or StreamingState.PhoneConnecting
                or StreamingState.PhoneStreaming or StreamingState.PhoneDisconnected;

        /// <summary>
        /// Null state counts as not active.
        /// </summary>
        public static bool IsAuracastStreamingActive(this StreamingState? state) =>
            state.HasValue &&
            state.GetValueOrDefault() == StreamingState.EbleBisStreaming;

        public static bool IsAuracastSearchingActive(this StreamingState? state) =>
            state.HasValue &&
            state.GetValueOrDefault() == StreamingState.EbleBisSearching;

        /// <summary>
        /// Covers Auracast searching and streaming and device streaming; null and every other state
        /// return false.
        /// </summary>
        public static bool IsLoading(this StreamingState? state) =>
            state is StreamingState.EbleBisSearching or StreamingState.EbleBisStreaming
                or StreamingState.ObleStreaming;

        /// <summary>
        /// Null state is not treated as idle.
        /// </summary>
        public static bool IsStreamingIdle(this StreamingState? state) =>
            state.HasValue &&
            state.GetValueOrDefault() == StreamingState.Idle;

        /// <summary>
        /// Null state counts as not searching.
        /// </summary>
        public static bool IsDeviceStreamingSearching(this StreamingState? state) =>
            state.HasValue &&
            state.GetValueOrDefault() == StreamingState.ObleSearching;
    }
}
