/*
 * Immutable triple of nullable durations for the low, medium and high levels. It is structurally
 * identical to ProgramUsageProgram but a separate type.
 */
namespace Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;

using System;

public sealed class VolumeOffsetProgram
{
    public VolumeOffsetProgram(TimeSpan? levelLow, TimeSpan? levelMedium, TimeSpan? levelHigh)
    {
        LevelLow = levelLow;
        LevelMedium = levelMedium;
        LevelHigh = levelHigh;
    }

    public TimeSpan? LevelLow { get; }

    public TimeSpan? LevelMedium { get; }

    public TimeSpan? LevelHigh { get; }
}
