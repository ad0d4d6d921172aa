/*
 * Immutable triple of nullable durations for the low, medium and high levels. It has the same
 * shape as VolumeOffsetProgram, but the two are separate types.
 */
using System;

namespace Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;

public sealed class ProgramUsageProgram
{
    public ProgramUsageProgram(TimeSpan? levelLow, TimeSpan? levelMedium, TimeSpan? levelHigh)
    {
        LevelLow = levelLow;
        LevelMedium = levelMedium;
        LevelHigh = levelHigh;
    }

    public TimeSpan? LevelLow { get; }

    public TimeSpan? LevelMedium { get; }

    public TimeSpan? LevelHigh { get; }
}
