/*
 * Converts a counter read from a hearing instrument into the persisted counter record. The public
 * ToStorageModel first picks the storage sampling type, then builds the record field by field.
 * Each nested group goes to a private converter overload chosen by its raw type, and those
 * converters break program values and input levels down to single numbers. Counts are widened with
 * ToInt64 and durations are converted with AsMinutes or AsSeconds, with null kept as null at every
 * level. A session timestamp whose instrument time reads 0 is stored as null; any other timestamp
 * is stored unchanged. Of a given offset counter, only its id is kept.
 */
using System;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;
namespace Syrora.OneApp.Module.HearingFitness.Core.Counters;

/// <summary>
///     Extensions allowing to easily convert between the library model counters ('raw') and
///     persisted Hearing Fitness counters ('storage') types.
/// </summary>
public static class RawCounterExtensions
{
    /// <summary>
    ///     Maps raw counter model to storage model.
    /// </summary>
    /// <param name="rawCounter">Raw counter to be mapped.</param>
    /// <param name="serialNumber">Serial number of the hearing instrument that generated the raw counter.</param>
    /// <param name="dateTimeProvider">Provider of time to be used at mapping process.</param>
    /// <param name="offsetCounter">Optional offset counter to offset main counter by.</param>
    /// <returns>
    ///     The storage model of the <paramref name="rawCounter" />; if <paramref name="offsetCounter"/> was given,
    ///     it references the <paramref name="offsetCounter"/> counter as its offset.
    /// </returns>
    public static Counter ToStorageModel(
        this RawCounter rawCounter,
        string serialNumber,
        IDateTimeProvider dateTimeProvider,
        Counter? offsetCounter)
    {
        // Only the three known sampling types have a storage twin, so any other enum value stops
        // the mapping with an exception, and no record is built. The "D" format writes the bad
        // value as its number, so values with no enum name still show up in the message.
        var samplingType = rawCounter.SamplingType switch
        {
            global::Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters.SamplingType.Daily => Storage.Contracts.Counter.SamplingType.Daily,
            global::Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters.SamplingType.Session => Storage.Contracts.Counter.SamplingType.Session,
            global::Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters.SamplingType.Inbetween => Storage.Contracts.Counter.SamplingType.Inbetween,
            _ => throw new ArgumentOutOfRangeException($"Sampling type {rawCounter.SamplingType:D} is not supported"),
        };

        // Each call creates a new id and reads the current offset time from the provider, so
        // mapping the same raw counter twice yields two distinct records. Any raw field that is
        // null stays null in the record. The stored fields NativeSessionEnd, CalculatedSessionEnd,
        // ReadTimeErrorRestriction, OffsetApplied and InterruptedByFittingSession are never taken from the raw counter.
        return new Counter(
            Id: Guid.NewGuid(),
            SerialNumber: serialNumber,
            RetrievalDate: dateTimeProvider.GetOffsetCurrentUtc(),
            SamplingType: samplingType,
            SessionIncrementalId: rawCounter.SessionCounters?.ToInt64(),
            ChargeTime: rawCounter.ChargeTime?.AsMinutes(),
            ChargeTimeRecovery: rawCounter.ChargeTimeRecovery?.AsMinutes(),
            PowerOffCounter: rawCounter.PowerOffCounter?.ToInt64(),
            OnTime: rawCounter.OnTime?.AsSeconds(),
            ChargeTimeIdle: rawCounter.ChargeTimeIdle?.AsMinutes(),
            OwnVoice: rawCounter.OwnVoice?.ToOwnVoice(),
            Environment: rawCounter.Environment?.ToEnvironment(),
            UsageDurations: rawCounter.UsageDurations?.ToStorageModel(),
            VolumeOffset: rawCounter.VolumeOffset?.ToVolumeOffset(),
            StreamingUsage: rawCounter.StreamingUsage?.ToStorageModel(),
            ProgramUsage: rawCounter.ProgramUsage?.ToProgramUsage(),
            OfbmAttenuation: rawCounter.OfbmAttenuation?.ToStorageModel(),
            SessionTimestamp: rawCounter.SessionTimestamp?.ToHearingInstrumentTimeSeconds() == 0 ? null : rawCounter.SessionTimestamp,
            PowerMgtStatus: rawCounter.PowerMgtStatus?.ToStorageModel(),
            SensorFusedAudiology: rawCounter.SensorFusedAudiology?.ToStorageModel(),
            WearTime: rawCounter.WearTime?.AsSeconds(),
            PrimaryAppVersion: rawCounter.PrimaryAppVersion?.ToStorageModel(),
            NativeSessionEnd: null,
            CalculatedSessionEnd: null,
            MaxReadTimeError: rawCounter.MaxReadTimeError,
            ReadTimeErrorRestriction: TimeSpan.Zero,
            OffsetCounterId: offsetCounter?.Id,
            OffsetApplied: false,
            InterruptedByFittingSession: false);
    }

    /// <summary>
    /// Builds the seven usage-duration buckets, widening each count with ToInt64. A missing bucket
    /// stays null. The bucket object itself is still created when every bucket is null, because the
    /// caller only skips it when the whole raw group is null.
    /// </summary>
    private static Storage.Contracts.Counter.UsageDurations ToStorageModel(this global::Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters.UsageDurations usageDurations)
    {
        return new Storage.Contracts.Counter.UsageDurations(
            lessThan05Hours: usageDurations.LessThan05Hours?.ToInt64(),
            from05To2Hours: usageDurations.From05To2Hours?.ToInt64(),
            from2To4Hours: usageDurations.From2To4Hours?.ToInt64(),
            from4To8Hours: usageDurations.From4To8Hours?.ToInt64(),
            from8To12Hours: usageDurations.From8To12Hours?.ToInt64(),
            from12To20Hours: usageDurations.From12To20Hours?.ToInt64(),
            moreThan20Hours: usageDurations.MoreThan20Hours?.ToInt64());
    }

    /// <summary>
    /// Converts the streaming time of each link kind through AsSeconds, with null kept as null. The
    /// nine values are passed as named arguments, so they bind by name and cannot be swapped by the
    /// constructor's parameter order.
    /// </summary>
    private static Storage.Contracts.Counter.StreamingUsage ToStorageModel(this global::Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters.StreamingUsage streamingUsage)
    {
        return new Storage.Contracts.Counter.StreamingUsage(
            obleAnalog: streamingUsage.ObleAnalog?.AsSeconds(),
            obleMicPartner: streamingUsage.ObleMicPartner?.AsSeconds(),
            obleMicTable: streamingUsage.ObleMicTable?.AsSeconds(),
            obleTv: streamingUsage.ObleTv?.AsSeconds(),
            obleBtPhone: streamingUsage.ObleBtPhone?.AsSeconds(),
            obleBtMusic: streamingUsage.ObleBtMusic?.AsSeconds(),
            ableOneWay: streamingUsage.AbleOneWay?.AsSeconds(),
            ableTwoWay: streamingUsage.AbleTwoWay?.AsSeconds(),
            ashaOneWay: streamingUsage.AshaOneWay?.AsSeconds());
    }

    /// <summary>
    /// Maps the raw attenuation values onto the stored attenuation record. Each of the three dB
    /// bands goes through AsSeconds, and a band that was not read stays null.
    /// </summary>
    private static OfbmAttenuation ToStorageModel(this global::Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters.AttenuationValues attenuationValues)
    {
        return new OfbmAttenuation(
            from01To03dB: attenuationValues.From01To03dB?.AsSeconds(),
            from03To06dB: attenuationValues.From03To06dB?.AsSeconds(),
            moreThan06dB: attenuationValues.MoreThan06dB?.AsSeconds());
    }

    /// <summary>
    /// Widens the battery, power and charging status values with ToInt64 without interpreting them.
    /// A status that was not read stays null.
    /// </summary>
    private static Storage.Contracts.Counter.PowerMgtStatus ToStorageModel(this global::Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters.PowerMgtStatus powerMgtStatus)
    {
        return new Storage.Contracts.Counter.PowerMgtStatus(
            batteryStatus: powerMgtStatus.BatteryStatus?.ToInt64(),
            powerStatus: powerMgtStatus.PowerStatus?.ToInt64(),
            chargingStatus: powerMgtStatus.ChargingStatus?.ToInt64());
    }

    /// <summary>
    /// Converts the focus-mode and awareness-mode times through AsSeconds, leaving null for a mode
    /// that was not read.
    /// </summary>
    private static Storage.Contracts.Counter.SensorFusedAudiology ToStorageModel(this global::Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters.SensorFusedAudiology sensorFusedAudiology)
    {
        return new Storage.Contracts.Counter.SensorFusedAudiology(
            focusMode: sensorFusedAudiology.FocusMode?.AsSeconds(),
            awarenessMode: sensorFusedAudiology.AwarenessMode?.AsSeconds());
    }

    /// <summary>
    /// Widens each version part with ToInt64 on its own, so a version that was only partly read is
    /// stored partly, for example major and minor set and revision null.
    /// </summary>
    private static Storage.Contracts.Counter.PrimaryAppVersion ToStorageModel(this global::Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters.PrimaryAppVersion primaryAppVersion)
    {
        return new Storage.Contracts.Counter.PrimaryAppVersion(
            major: primaryAppVersion.Major?.ToInt64(),
            minor: primaryAppVersion.Minor?.ToInt64(),
            revision: primaryAppVersion.Revision?.ToInt64());
    }

    /// <summary>
    /// OwnVoice and Environment come from the same raw InputLevels shape. The caller sends
    /// rawCounter.OwnVoice here and rawCounter.Environment to ToEnvironment. Both go low, medium,
    /// high level to the matching storage level.
    /// </summary>
    private static global::Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter.OwnVoice ToOwnVoice(this InputLevels inputLevels)
    {
        return new global::Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter.OwnVoice(
            levelLow: inputLevels.LevelLow?.ToOwnVoiceLevel(),
            levelMedium: inputLevels.LevelMedium?.ToOwnVoiceLevel(),
            levelHigh: inputLevels.LevelHigh?.ToOwnVoiceLevel());
    }

    /// <summary>
    /// Same walk as ToOwnVoice over low, medium and high, differing only in the target types, so
    /// changes to one should be mirrored in the other.
    /// </summary>
    private static global::Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter.Environment ToEnvironment(this InputLevels inputLevels)
    {
        return new global::Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter.Environment(
            levelLow: inputLevels.LevelLow?.ToEnvironmentLevel(),
            levelMedium: inputLevels.LevelMedium?.ToEnvironmentLevel(),
            levelHigh: inputLevels.LevelHigh?.ToEnvironmentLevel());
    }

    /// <summary>
    /// Converts the three signal-noise durations of one input level through AsSeconds, with null
    /// kept. ToEnvironmentLevel does the same conversion, so both groups are stored in the same
    /// unit.
    /// </summary>
    private static OwnVoiceLevel ToOwnVoiceLevel(this InputLevel inputLevel)
    {
        return new OwnVoiceLevel(
            signalNoiseLow: inputLevel.SignalNoiseLow?.AsSeconds(),
            signalNoiseMedium: inputLevel.SignalNoiseMedium?.AsSeconds(),
            signalNoiseHigh: inputLevel.SignalNoiseHigh?.AsSeconds());
    }

    private static EnvironmentLevel ToEnvironmentLevel(this InputLevel inputLevel)
    {
        return new EnvironmentLevel(
            signalNoiseLow: inputLevel.SignalNoiseLow?.AsSeconds(),
            signalNoiseMedium: inputLevel.SignalNoiseMedium?.AsSeconds(),
            signalNoiseHigh: inputLevel.SignalNoiseHigh?.AsSeconds());
    }

    /// <summary>
    /// Maps the four program slots one by one. A program that was not read stays null and does not
    /// shift the others.
    /// </summary>
    private static VolumeOffset ToVolumeOffset(this ProgramValues programValues)
    {
        return new VolumeOffset(
            program1: programValues.Program1?.ToVolumeOffsetProgram(),
            program2: programValues.Program2?.ToVolumeOffsetProgram(),
            program3: programValues.Program3?.ToVolumeOffsetProgram(),
            program4: programValues.Program4?.ToVolumeOffsetProgram());
    }

    private static VolumeOffsetProgram ToVolumeOffsetProgram(this ProgramValue programValue)
    {
        // The factor 10 is applied to the lifted nullable result. A null level therefore stays
        // null, while an AsSeconds result of 3 is stored as 30.
        return new VolumeOffsetProgram(
            levelLow: programValue.LevelLow?.AsSeconds() * 10,
            levelMedium: programValue.LevelMedium?.AsSeconds() * 10,
            levelHigh: programValue.LevelHigh?.AsSeconds() * 10);
    }

    /// <summary>
    /// Reads the same ProgramValues shape as ToVolumeOffset, with the same four slots, but builds
    /// the program-usage record.
    /// </summary>
    private static ProgramUsage ToProgramUsage(this ProgramValues programValues)
    {
        return new ProgramUsage(
            program1: programValues.Program1?.ToProgramUsageProgram(),
            program2: programValues.Program2?.ToProgramUsageProgram(),
            program3: programValues.Program3?.ToProgramUsageProgram(),
            program4: programValues.Program4?.ToProgramUsageProgram());
    }

    private static ProgramUsageProgram ToProgramUsageProgram(this ProgramValue programValue)
    {
        // Scales by 10 exactly as ToVolumeOffsetProgram does, so an AsSeconds result of 7 becomes
        // 70 and null stays null. Changing the factor in only one of the two methods would leave
        // program usage and volume offset stored at different scales.
        return new ProgramUsageProgram(
            levelLow: programValue.LevelLow?.AsSeconds() * 10,
            levelMedium: programValue.LevelMedium?.AsSeconds() * 10,
            levelHigh: programValue.LevelHigh?.AsSeconds() * 10);
    }
}
