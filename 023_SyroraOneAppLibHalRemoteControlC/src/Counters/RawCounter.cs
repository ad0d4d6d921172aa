/*
 * Abstract view of one counter record. The raw dictionary is kept as given, and subclasses expose
 * typed values through the abstract properties, which they may fill with GetInnerValue. That
 * helper expects each counter to be a nested dictionary holding a "value" entry, and it returns
 * null when the key is missing or the entry is not a dictionary. Its type test is exact, so a
 * boxed int does not match uint and also yields null.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;

public abstract class RawCounter
{
    public IDictionary<string, object> RawData { get; }

    protected RawCounter(IDictionary<string, object> rawData)
    {
        RawData = rawData;
    }

    /// <summary>
    /// The "value" entry of the counter stored under key, when it is a T; otherwise null.
    /// </summary>
    protected T? GetInnerValue<T>(string key) where T : struct =>
        RawData.TryGetValue(key, out var entry) && entry is IDictionary<string, object> counter &&
        counter.TryGetValue("value", out var value) && value is T typed ? typed : null;

    /// <summary>
    /// Absent scalar counters show up as null through the uint? properties, while the grouped
    /// values and SessionTimestamp are declared non-nullable.
    /// </summary>
    public abstract SamplingType SamplingType { get; }
    public abstract int SessionsFromNow { get; }
    public abstract uint? SessionCounters { get; }
    public abstract uint? ChargeTime { get; }
    public abstract uint? ChargeTimeRecovery { get; }
    public abstract uint? PowerOffCounter { get; }
    public abstract uint? OnTime { get; }
    public abstract uint? ChargeTimeIdle { get; }
    public abstract InputLevels OwnVoice { get; }
    public abstract InputLevels Environment { get; }
    public abstract UsageDurations UsageDurations { get; }
    public abstract ProgramValues VolumeOffset { get; }
    public abstract StreamingUsage StreamingUsage { get; }
    public abstract ProgramValues ProgramUsage { get; }
    public abstract AttenuationValues OfbmAttenuation { get; }
    public abstract HiTimeStamp SessionTimestamp { get; }
    public abstract PowerMgtStatus PowerMgtStatus { get; }
    public abstract SensorFusedAudiology SensorFusedAudiology { get; }
    public abstract uint? WearTime { get; }
    public abstract PrimaryAppVersion PrimaryAppVersion { get; }
    public abstract TimeSpan MaxReadTimeError { get; }
}
