/*
 * Defines one stored counter reading as an immutable positional record, with single counters as
 * nullable values, grouped readings as nested types, and session timing fields, exposed to storage
 * code through IStoreable and ISessionable.
 */
namespace Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;

using Syrora.OneApp.Lib.Storage.Contracts.Database;

/// <summary>
/// As a record, it compares by value across all members, so two instances with the same Id but one
/// differing field are unequal. Updates use with-expressions, which produce a new instance.
/// </summary>
public sealed record Counter(
    Guid Id,
    string SerialNumber,
    DateTimeOffset RetrievalDate,
    SamplingType SamplingType,
    long? SessionIncrementalId,
    TimeSpan? ChargeTime,
    TimeSpan? ChargeTimeRecovery,
    long? PowerOffCounter,
    TimeSpan? OnTime,
    TimeSpan? ChargeTimeIdle,
    OwnVoice OwnVoice,
    Environment Environment,
    UsageDurations UsageDurations,
    VolumeOffset VolumeOffset,
    StreamingUsage StreamingUsage,
    ProgramUsage ProgramUsage,
    OfbmAttenuation OfbmAttenuation,
    DateTimeOffset? SessionTimestamp,
    PowerMgtStatus PowerMgtStatus,
    SensorFusedAudiology SensorFusedAudiology,
    TimeSpan? WearTime,
    PrimaryAppVersion PrimaryAppVersion,
    DateTimeOffset? NativeSessionEnd,
    DateTimeOffset? CalculatedSessionEnd,
    TimeSpan MaxReadTimeError,
    TimeSpan ReadTimeErrorRestriction,
    Guid? OffsetCounterId,
    bool OffsetApplied,
    bool InterruptedByFittingSession) : IStoreable, ISessionable;
