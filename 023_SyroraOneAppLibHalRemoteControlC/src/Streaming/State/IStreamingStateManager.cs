using System;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.State;

/// <summary>
/// Manager that handles the general streaming state.
/// </summary>
public interface IStreamingStateManager
{
    /// <summary>
    /// Gets a stream of <see cref="GeneralStreamingState"/>.
    /// </summary>
    IObservable<GeneralStreamingState> StreamingStateStream { get; }

    /// <summary>
    /// Gets the <see cref="GeneralStreamingState"/>.
    /// </summary>
    GeneralStreamingState CurrentState { get; }
}
