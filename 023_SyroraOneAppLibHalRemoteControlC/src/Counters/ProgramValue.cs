/*
 * Optional low, medium and high counts for one program; a null stays null.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;

public sealed class ProgramValue
{
    public ProgramValue(uint? levelLow, uint? levelMedium, uint? levelHigh)
    {
        LevelLow = levelLow;
        LevelMedium = levelMedium;
        LevelHigh = levelHigh;
    }

    public uint? LevelLow { get; }
    public uint? LevelMedium { get; }
    public uint? LevelHigh { get; }
}
