using System;

namespace Syrora.OneApp.Module.RemoteControl.Core.Equaliser.Microphone;

/// <summary>
/// The microphone equaliser band gains of the instruments.
/// </summary>
public interface IMicrophoneBandGainsTracker
{
    IObservable<int[]> BandGainsChangedObservable { get; }
}
