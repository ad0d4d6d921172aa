/*
 * Read-only view of one session's data: its incremental id, its sampling type, its charge, idle
 * and on times, its native and calculated end times, its read-time error bounds, and a flag for
 * interruption by a fitting session.
 */
using System;

namespace Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;

public interface ISessionable
{
    /// <summary>
    /// Nullable; the repository's id-based session lookups take values of this kind.
    /// </summary>
    long? SessionIncrementalId { get; }
    SamplingType SamplingType { get; }

    TimeSpan? ChargeTime { get; }
    TimeSpan? ChargeTimeRecovery { get; }
    TimeSpan? ChargeTimeIdle { get; }

    TimeSpan? OnTime { get; }
    DateTimeOffset? NativeSessionEnd { get; }
    DateTimeOffset? CalculatedSessionEnd { get; }

    public TimeSpan MaxReadTimeError { get; }
    public TimeSpan ReadTimeErrorRestriction { get; }

    bool InterruptedByFittingSession { get; }
}
