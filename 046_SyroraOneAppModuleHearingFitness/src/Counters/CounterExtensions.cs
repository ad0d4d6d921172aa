/*
 * Extension methods on the Counter record that merge, offset and compare counter readings, each
 * returning a new record through a with expression. AddOffset folds an offset counter into a
 * reading field by field through the private Offset helpers, which add matching values and fall
 * back to whichever side is non-null, then marks the reading so the same offset is not added
 * twice. CalculateTimeDifference compares two readings' on-time and charge totals, correcting
 * on-time when only one side carries the offset. AsUpdateOf uses the on-time part of that
 * comparison to choose between keeping the stored counter and taking the new one.
 * WithNativeSessionEnd derives a session end from the session timestamp plus the growth in total
 * charge time.
 */
using System;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;

namespace Syrora.OneApp.Module.HearingFitness.Core.Counters;

public static class CounterExtensions
{
    /// <summary>
    /// Non-destructive: the argument record is left as it was and a widened copy is returned.
    /// </summary>
    public static Counter AsOpen(this Counter counter)
    {
        // The max read time error is set to the max possible value to allow for future
        // updates of the counter.
        return counter with { ReadTimeErrorRestriction = counter.MaxReadTimeError };
    }

    /// <summary>
    /// Merges a fresh reading (updatedCounter) into the stored counter. The call below passes
    /// updatedCounter as the previous reading and counter as the current one, so diff is
    /// counter.OnTime minus updatedCounter.OnTime, offset-corrected. Example with equal offset
    /// state: stored 10h and updated 12h give -2h, so the second branch runs, and if closing, the
    /// restriction becomes TimeUtilities.Min of the negated 2h (after ZeroIfNegative) and
    /// MaxReadTimeError.
    /// </summary>
    public static Counter AsUpdateOf(this Counter counter, Counter updatedCounter, bool closeCounter, Counter offsetCounter)
    {
        // Only the on-time element decides the branch; the summed charge difference is discarded.
        var (diff, _) = CalculateTimeDifference(updatedCounter, counter, offsetCounter);
        // A zero difference also lands here, so identical on-times keep the stored record with
        // only its Id replaced; closing sets the restriction to TimeSpan.Zero, otherwise the
        // stored restriction carries over.
        if (diff >= TimeSpan.Zero)
        {
            // No offset -> update the existing counter
            // Keep the retrieval date
            return counter with
            {
                Id = updatedCounter.Id,
                ReadTimeErrorRestriction = closeCounter ? TimeSpan.Zero : counter.ReadTimeErrorRestriction
            };
        }

        // Offset exists -> resetting occurred
        // Keep the retrieval date and the charge values of the existing counter
        return updatedCounter with
        {
            RetrievalDate = counter.RetrievalDate,
            ChargeTime = counter.ChargeTime,
            ChargeTimeRecovery = counter.ChargeTimeRecovery,
            ChargeTimeIdle = counter.ChargeTimeIdle,
            PowerOffCounter = counter.PowerOffCounter,
            ReadTimeErrorRestriction = closeCounter ? TimeUtilities.Min(diff.Negate().ZeroIfNegative(), counter.MaxReadTimeError) : counter.ReadTimeErrorRestriction,
        };
    }

    /// <summary>
    /// Adds offsetCounter's usage values into this counter. The guard skips readings that already
    /// carry an offset and the offset counter itself, so calling this again on the result returns
    /// it unchanged. Fields not listed, such as ChargeTime, RetrievalDate and SessionTimestamp,
    /// keep this counter's own values.
    /// </summary>
    internal static Counter AddOffset(this Counter counter, Counter offsetCounter)
    {
        if (!counter.OffsetApplied && counter.Id != offsetCounter.Id)
        {
            // OffsetCounterId and OffsetApplied are set together; CalculateTimeDifference and
            // CalculateNativeSessionEnd read them to tell offset and non-offset readings apart.
            return counter with
            {
                SessionIncrementalId = OffsetInt64(counter.SessionIncrementalId, offsetCounter.SessionIncrementalId),
                PowerOffCounter = OffsetInt64(counter.PowerOffCounter, offsetCounter.PowerOffCounter),
                OnTime = OffsetTimeSpan(counter.OnTime, offsetCounter.OnTime),
                OwnVoice = OffsetOwnVoice(counter.OwnVoice, offsetCounter.OwnVoice),
                Environment = OffsetEnvironment(counter.Environment, offsetCounter.Environment),
                UsageDurations = OffsetUsageDurations(counter.UsageDurations, offsetCounter.UsageDurations),
                VolumeOffset = OffsetVolumeOffset(counter.VolumeOffset, offsetCounter.VolumeOffset),
                StreamingUsage = OffsetStreamingUsage(counter.StreamingUsage, offsetCounter.StreamingUsage),
                ProgramUsage = OffsetProgramUsage(counter.ProgramUsage, offsetCounter.ProgramUsage),
                OfbmAttenuation = OffsetOfbmAttenuation(counter.OfbmAttenuation, offsetCounter.OfbmAttenuation),
                SensorFusedAudiology = OffsetSensorFusedAudiology(counter.SensorFusedAudiology, offsetCounter.SensorFusedAudiology),
                WearTime = OffsetTimeSpan(counter.WearTime, offsetCounter.WearTime),
                OffsetCounterId = offsetCounter.Id,
                OffsetApplied = true,
            };
        }

        // Already offset, or the offset counter itself: the same instance is returned, not a copy.
        return counter;
    }

    /// <summary>
    /// NativeSessionEnd becomes null whenever CalculateNativeSessionEnd finds the two readings not
    /// comparable or the session unchanged.
    /// </summary>
    public static Counter WithNativeSessionEnd(this Counter counter, Counter previousCounter)
    {
        return counter with { NativeSessionEnd = CalculateNativeSessionEnd(counter, previousCounter) };
    }

    /// <summary>
    /// TotalDiff carries the on-time difference and StateDiff the summed charge, idle and recovery
    /// differences, each current minus previous, with a missing value counted as zero.
    /// </summary>
    public static (TimeSpan TotalDiff, TimeSpan StateDiff) CalculateTimeDifference(this Counter previous, Counter current, Counter? offsetCounter = null)
    {
        // Should have the same offset state
        int signFactor = current.OffsetApplied == previous.OffsetApplied
            ? 0 // Same offset -> no change
            : current.OffsetApplied
                ? 1 // In this case we can assume current has Offset applied and previous doesn't, so it has + 1
                : -1; // Opposite

        var totalDiff = (current.ChargeTime ?? TimeSpan.Zero) - (previous.ChargeTime ?? TimeSpan.Zero);
        var idleDiff = (current.ChargeTimeIdle ?? TimeSpan.Zero) - (previous.ChargeTimeIdle ?? TimeSpan.Zero);
        var recoveryDiff = (current.ChargeTimeRecovery ?? TimeSpan.Zero) - (previous.ChargeTimeRecovery ?? TimeSpan.Zero);
        // When only one reading has the offset applied, AddOffset added offsetCounter.OnTime to
        // it, so that amount is subtracted (sign 1) or added back (sign -1). Example: previous 3h
        // without offset, current 10h with offset applied, offset 5h: 10 - 3 - 5 = 2h. A null
        // offsetCounter or OnTime contributes zero.
        var onTimeDiff = (current.OnTime ?? TimeSpan.Zero) - (previous.OnTime ?? TimeSpan.Zero) - (offsetCounter?.OnTime * signFactor ?? TimeSpan.Zero);

        return (onTimeDiff, totalDiff + idleDiff + recoveryDiff);
    }

    /// <summary>
    /// Null-tolerant addition: ?? binds looser than +, so the else branch is (value + offset) ??
    /// value. A missing value yields the offset, a missing offset leaves the value, otherwise the
    /// sum. Examples: (5, 3) gives 8, (5, null) gives 5, (null, 3) gives 3, (null, null) gives
    /// null.
    /// </summary>
    private static long? OffsetInt64(long? value, long? offset)
    {
        return value == null ? offset : value + offset ?? value;
    }

    /// <summary>
    /// Same rules as OffsetInt64 for durations: (2h, 30min) gives 2h30min, (2h, null) gives 2h.
    /// </summary>
    private static TimeSpan? OffsetTimeSpan(TimeSpan? value, TimeSpan? offset)
    {
        return value == null ? offset : value + offset ?? value;
    }

    /// <summary>
    /// As in every composite helper below, a null value returns the offset object itself rather
    /// than a copy; otherwise each nested level is rebuilt, and a null offset passes null down so
    /// every leaf keeps the value's own entry.
    /// </summary>
    private static Module.HearingFitness.Storage.Contracts.Counter.OwnVoice? OffsetOwnVoice(Module.HearingFitness.Storage.Contracts.Counter.OwnVoice? value, Module.HearingFitness.Storage.Contracts.Counter.OwnVoice? offset)
    {
        return value == null
            ? offset
            : new OwnVoice(
                OffsetOwnVoiceLevel(value.LevelLow, offset?.LevelLow),
                OffsetOwnVoiceLevel(value.LevelMedium, offset?.LevelMedium),
                OffsetOwnVoiceLevel(value.LevelHigh, offset?.LevelHigh)
            );
    }

    /// <summary>
    /// Leaf level: the three signal-noise durations are each combined with OffsetTimeSpan.
    /// </summary>
    private static Module.HearingFitness.Storage.Contracts.Counter.OwnVoiceLevel? OffsetOwnVoiceLevel(Module.HearingFitness.Storage.Contracts.Counter.OwnVoiceLevel? value, Module.HearingFitness.Storage.Contracts.Counter.OwnVoiceLevel? offset)
    {
        return value == null
            ? offset
            : new OwnVoiceLevel(
                OffsetTimeSpan(value.SignalNoiseLow, offset?.SignalNoiseLow),
                OffsetTimeSpan(value.SignalNoiseMedium, offset?.SignalNoiseMedium),
                OffsetTimeSpan(value.SignalNoiseHigh, offset?.SignalNoiseHigh)
            );
    }

    private static Module.HearingFitness.Storage.Contracts.Counter.Environment? OffsetEnvironment(Module.HearingFitness.Storage.Contracts.Counter.Environment? value, Module.HearingFitness.Storage.Contracts.Counter.Environment? offset)
    {
        return value == null
            ? offset
            : new Module.HearingFitness.Storage.Contracts.Counter.Environment(
                OffsetEnvironmentLevel(value.LevelLow, offset?.LevelLow),
                OffsetEnvironmentLevel(value.LevelMedium, offset?.LevelMedium),
                OffsetEnvironmentLevel(value.LevelHigh, offset?.LevelHigh)
            );
    }

    private static Module.HearingFitness.Storage.Contracts.Counter.EnvironmentLevel? OffsetEnvironmentLevel(Module.HearingFitness.Storage.Contracts.Counter.EnvironmentLevel? value, Module.HearingFitness.Storage.Contracts.Counter.EnvironmentLevel? offset)
    {
        return value == null
            ? offset
            : new Module.HearingFitness.Storage.Contracts.Counter.EnvironmentLevel(
                OffsetTimeSpan(value.SignalNoiseLow, offset?.SignalNoiseLow),
                OffsetTimeSpan(value.SignalNoiseMedium, offset?.SignalNoiseMedium),
                OffsetTimeSpan(value.SignalNoiseHigh, offset?.SignalNoiseHigh)
            );
    }

    /// <summary>
    /// These buckets are counts, not durations, so they go through OffsetInt64.
    /// </summary>
    private static Module.HearingFitness.Storage.Contracts.Counter.UsageDurations? OffsetUsageDurations(Module.HearingFitness.Storage.Contracts.Counter.UsageDurations? value, Module.HearingFitness.Storage.Contracts.Counter.UsageDurations? offset)
    {
        return value == null
            ? offset
            : new Module.HearingFitness.Storage.Contracts.Counter.UsageDurations(
                OffsetInt64(value.LessThan05Hours, offset?.LessThan05Hours),
                OffsetInt64(value.From05To2Hours, offset?.From05To2Hours),
                OffsetInt64(value.From2To4Hours, offset?.From2To4Hours),
                OffsetInt64(value.From4To8Hours, offset?.From4To8Hours),
                OffsetInt64(value.From8To12Hours, offset?.From8To12Hours),
                OffsetInt64(value.From12To20Hours, offset?.From12To20Hours),
                OffsetInt64(value.MoreThan20Hours, offset?.MoreThan20Hours)
            );
    }

    private static Module.HearingFitness.Storage.Contracts.Counter.VolumeOffset? OffsetVolumeOffset(Module.HearingFitness.Storage.Contracts.Counter.VolumeOffset? value, Module.HearingFitness.Storage.Contracts.Counter.VolumeOffset? offset)
    {
        return value == null
            ? offset
            : new Module.HearingFitness.Storage.Contracts.Counter.VolumeOffset(
                OffsetVolumeOffsetProgram(value.Program1, offset?.Program1),
                OffsetVolumeOffsetProgram(value.Program2, offset?.Program2),
                OffsetVolumeOffsetProgram(value.Program3, offset?.Program3),
                OffsetVolumeOffsetProgram(value.Program4, offset?.Program4)
            );
    }

    private static Module.HearingFitness.Storage.Contracts.Counter.VolumeOffsetProgram? OffsetVolumeOffsetProgram(Module.HearingFitness.Storage.Contracts.Counter.VolumeOffsetProgram? value, Module.HearingFitness.Storage.Contracts.Counter.VolumeOffsetProgram? offset)
    {
        return value == null
            ? offset
            : new Module.HearingFitness.Storage.Contracts.Counter.VolumeOffsetProgram(
                OffsetTimeSpan(value.LevelLow, offset?.LevelLow),
                OffsetTimeSpan(value.LevelMedium, offset?.LevelMedium),
                OffsetTimeSpan(value.LevelHigh, offset?.LevelHigh)
            );
    }

    private static Module.HearingFitness.Storage.Contracts.Counter.ProgramUsage? OffsetProgramUsage(Module.HearingFitness.Storage.Contracts.Counter.ProgramUsage? value, Module.HearingFitness.Storage.Contracts.Counter.ProgramUsage? offset)
    {
        return value == null
            ? offset
            : new Module.HearingFitness.Storage.Contracts.Counter.ProgramUsage(
                OffsetProgramUsageProgram(value.Program1, offset?.Program1),
                OffsetProgramUsageProgram(value.Program2, offset?.Program2),
                OffsetProgramUsageProgram(value.Program3, offset?.Program3),
                OffsetProgramUsageProgram(value.Program4, offset?.Program4)
            );
    }

    private static Module.HearingFitness.Storage.Contracts.Counter.ProgramUsageProgram? OffsetProgramUsageProgram(Module.HearingFitness.Storage.Contracts.Counter.ProgramUsageProgram? value, Module.HearingFitness.Storage.Contracts.Counter.ProgramUsageProgram? offset)
    {
        return value == null
            ? offset
            : new Module.HearingFitness.Storage.Contracts.Counter.ProgramUsageProgram(
                OffsetTimeSpan(value.LevelLow, offset?.LevelLow),
                OffsetTimeSpan(value.LevelMedium, offset?.LevelMedium),
                OffsetTimeSpan(value.LevelHigh, offset?.LevelHigh)
            );
    }

    /// <summary>
    /// Each of the nine streaming durations is summed on its own; none is derived from another.
    /// </summary>
    private static Module.HearingFitness.Storage.Contracts.Counter.StreamingUsage? OffsetStreamingUsage(Module.HearingFitness.Storage.Contracts.Counter.StreamingUsage? value, Module.HearingFitness.Storage.Contracts.Counter.StreamingUsage? offset)
    {
        return value == null
            ? offset
            : new Module.HearingFitness.Storage.Contracts.Counter.StreamingUsage(
                OffsetTimeSpan(value.ObleAnalog, offset?.ObleAnalog),
                OffsetTimeSpan(value.ObleMicPartner, offset?.ObleMicPartner),
                OffsetTimeSpan(value.ObleMicTable, offset?.ObleMicTable),
                OffsetTimeSpan(value.ObleTv, offset?.ObleTv),
                OffsetTimeSpan(value.ObleBtPhone, offset?.ObleBtPhone),
                OffsetTimeSpan(value.ObleBtMusic, offset?.ObleBtMusic),
                OffsetTimeSpan(value.AbleOneWay, offset?.AbleOneWay),
                OffsetTimeSpan(value.AbleTwoWay, offset?.AbleTwoWay),
                OffsetTimeSpan(value.AshaOneWay, offset?.AshaOneWay)
            );
    }

    private static Module.HearingFitness.Storage.Contracts.Counter.OfbmAttenuation? OffsetOfbmAttenuation(Module.HearingFitness.Storage.Contracts.Counter.OfbmAttenuation? value, Module.HearingFitness.Storage.Contracts.Counter.OfbmAttenuation? offset)
    {
        return value == null
            ? offset
            : new Module.HearingFitness.Storage.Contracts.Counter.OfbmAttenuation(
                OffsetTimeSpan(value.From01To03dB, offset?.From01To03dB),
                OffsetTimeSpan(value.From03To06dB, offset?.From03To06dB),
                OffsetTimeSpan(value.MoreThan06dB, offset?.MoreThan06dB)
            );
    }

    private static Module.HearingFitness.Storage.Contracts.Counter.SensorFusedAudiology? OffsetSensorFusedAudiology(Module.HearingFitness.Storage.Contracts.Counter.SensorFusedAudiology? value, Module.HearingFitness.Storage.Contracts.Counter.SensorFusedAudiology? offset)
    {
        return value == null
            ? offset
            : new Module.HearingFitness.Storage.Contracts.Counter.SensorFusedAudiology(
                OffsetTimeSpan(value.FocusMode, offset?.FocusMode),
                OffsetTimeSpan(value.AwarenessMode, offset?.AwarenessMode)
            );
    }

    /// <summary>
    /// Estimates when the native session ended: the session timestamp moved forward by however much
    /// the total of charge, idle and recovery time grew since previousCounter. Example: totals of
    /// 3h then 4h30min with a new SessionTimestamp give SessionTimestamp plus 1h30min.
    /// </summary>
    private static DateTimeOffset? CalculateNativeSessionEnd(Counter counter, Counter previousCounter)
    {
        // Mixed offset state where both readings name an offset counter: the charge totals are not
        // compared and no end is produced.
        if (counter.OffsetApplied != previousCounter.OffsetApplied
            && previousCounter.OffsetCounterId != null
            && counter.OffsetCounterId != null)
        {
            return null;
        }

        // An unchanged session timestamp yields no end.
        if (counter.SessionTimestamp == previousCounter.SessionTimestamp)
        {
            return null;
        }

        var totalChargeTime = (counter.ChargeTime ?? TimeSpan.Zero)
                              + (counter.ChargeTimeIdle ?? TimeSpan.Zero)
                              + (counter.ChargeTimeRecovery ?? TimeSpan.Zero);

        var previousTotalChargeTime = (previousCounter.ChargeTime ?? TimeSpan.Zero)
                                      + (previousCounter.ChargeTimeIdle ?? TimeSpan.Zero)
                                      + (previousCounter.ChargeTimeRecovery ?? TimeSpan.Zero);

        // Same three fields as the StateDiff of CalculateTimeDifference, but with no offset
        // correction.
        var chargedTimeDifference = totalChargeTime - previousTotalChargeTime;

        return counter.SessionTimestamp + chargedTimeDifference.ZeroIfNegative();
    }
}
