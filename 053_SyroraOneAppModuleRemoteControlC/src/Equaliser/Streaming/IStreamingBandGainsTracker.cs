using System;

namespace Syrora.OneApp.Module.RemoteControl.Core.Equaliser.Streaming;

/// <summary>
/// The streaming equaliser band gains of the instruments.
/// </summary>
public interface IStreamingBandGainsTracker
{
    IObservable<int[]> BandGainsChangedObservable { get; }
}
