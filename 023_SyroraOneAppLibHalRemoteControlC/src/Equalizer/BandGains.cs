namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer;

/// <summary>
/// None is all zero gains, which cannot be told apart from a real flat setting.
/// </summary>
public sealed record BandGains(int Low, int Mid, int High)
{
    /// <summary>
    /// Instance representing an empty BandGains state.
    /// Used as a default/fallback value where the field is defined as nullable and a null value would introduce additional error handling complexity.
    /// </summary>
    public static BandGains None => new(0,0,0);
}
