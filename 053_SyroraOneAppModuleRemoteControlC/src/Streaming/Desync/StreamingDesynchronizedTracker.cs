using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming.Desync;

/// <summary>
/// The instruments stream differently: both report a streaming state and only one of them streams.
/// </summary>
internal sealed class StreamingDesynchronizedTracker : IStreamingDesynchronizedTracker
{
    private readonly IStreamingStateTracker _streamingStateTracker;

    public StreamingDesynchronizedTracker(IStreamingStateTracker streamingStateTracker)
    {
        _streamingStateTracker = streamingStateTracker;
    }

    public IObservable<bool> StreamingObservable =>
        _streamingStateTracker.StreamingStateChangedObservable
            .Select(state => state.Left != null && state.Right != null &&
                             state.Left.IsAnyStreamingActive() != state.Right.IsAnyStreamingActive())
            .DistinctUntilChanged();
}
