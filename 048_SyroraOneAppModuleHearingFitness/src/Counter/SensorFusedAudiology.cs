/*
 * Immutable pair of nullable durations for focus mode and awareness mode. The constructor assigns
 * each once.
 */
namespace Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;

using System;

public class SensorFusedAudiology
{
    public TimeSpan? FocusMode { get; }
    public TimeSpan? AwarenessMode { get; }

    public SensorFusedAudiology(TimeSpan? focusMode, TimeSpan? awarenessMode)
    {
        FocusMode = focusMode;
        AwarenessMode = awarenessMode;
    }
}
