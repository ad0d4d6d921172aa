/*
 * Exposes the streaming equaliser's band stream as [low, mid, high] arrays and drops null reports.
 * It reuses the microphone tracker's conversion, so both trackers share one index order.
 */
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer.Streaming;
using Syrora.OneApp.Module.RemoteControl.Core.Equaliser.Microphone;

namespace Syrora.OneApp.Module.RemoteControl.Core.Equaliser.Streaming;

/// <summary>
/// The streaming equaliser bands (low, mid, high) as the instruments report them.
/// </summary>
internal sealed class StreamingBandGainsTracker : IStreamingBandGainsTracker
{
    private readonly IStreamingEqualizerManager _streamingEqualizerManager;

    public StreamingBandGainsTracker(IStreamingEqualizerManager streamingEqualizerManager)
    {
        _streamingEqualizerManager = streamingEqualizerManager;
    }

    /// <summary>
    /// Each read of this property builds a new Where/Select chain.
    /// </summary>
    public IObservable<int[]> BandGainsChangedObservable =>
        _streamingEqualizerManager.BandsStream.Where(bands => bands != null).Select(MicrophoneBandGainsTracker.ToArray);
}
