/*
 * Exposes the microphone equaliser's band stream as three-element gain arrays and skips null
 * reports; the static ToArray also serves the streaming tracker.
 */
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer.Microphone;

namespace Syrora.OneApp.Module.RemoteControl.Core.Equaliser.Microphone;

/// <summary>
/// The microphone equaliser bands (low, mid, high) as the instruments report them.
/// </summary>
internal sealed class MicrophoneBandGainsTracker : IMicrophoneBandGainsTracker
{
    private readonly IMicrophoneEqualizerManager _microphoneEqualizerManager;

    public MicrophoneBandGainsTracker(IMicrophoneEqualizerManager microphoneEqualizerManager)
    {
        _microphoneEqualizerManager = microphoneEqualizerManager;
    }

    public IObservable<int[]> BandGainsChangedObservable =>
        _microphoneEqualizerManager.BandsStream.Where(bands => bands != null).Select(ToArray);

    /// <summary>
    /// The index order is fixed: 0 is low, 1 is mid, 2 is high. For example, Low -3, Mid 0, High 2
    /// gives [-3, 0, 2].
    /// </summary>
    internal static int[] ToArray(BandGains bands) => new[] { bands.Low, bands.Mid, bands.High };
}
