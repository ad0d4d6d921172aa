/*
 * Holds three optional unsigned counts, one per attenuation band in decibels; any band may be
 * null.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;

public sealed class AttenuationValues(uint? from01To03dB, uint? from03To06dB, uint? moreThan06dB)
{
    public uint? From01To03dB { get; } = from01To03dB;

    public uint? From03To06dB { get; } = from03To06dB;

    public uint? MoreThan06dB { get; } = moreThan06dB;
}
