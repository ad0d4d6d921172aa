/*
 * Holds one equalizer band for display: a fixed frequency range, plus a gain value and a focus
 * flag whose changes raise ReactiveUI notifications through the Reactive attribute.
 */
using System.Runtime.CompilerServices;
using Syrora.OneApp.Lib.InternalFramework;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.RemoteControl.Core.Equalizer;

public sealed class EqualizerOptionViewModel : ReactiveObject
{
    public EqualizerOptionViewModel(Range<int> frequencyRange, double value)
    {
        FrequencyRange = frequencyRange;
        Value = value;
    }

    public Range<int> FrequencyRange { get; }

    [Reactive]
    public double Value { get; set; }

    [Reactive]
    public bool Focused { get; set; }
}
