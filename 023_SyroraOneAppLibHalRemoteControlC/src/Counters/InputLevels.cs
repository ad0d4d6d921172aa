/*
 * Three InputLevel values for low, medium and high level, giving a three-by-three grid; RawCounter
 * uses it for OwnVoice and Environment.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;

public sealed class InputLevels
{
    public InputLevels(InputLevel levelLow, InputLevel levelMedium, InputLevel levelHigh)
    {
        LevelLow = levelLow;
        LevelMedium = levelMedium;
        LevelHigh = levelHigh;
    }

    public InputLevel LevelLow { get; }
    public InputLevel LevelMedium { get; }
    public InputLevel LevelHigh { get; }
}
