/*
 * Wraps one version 1.0 hi-logs counter record, held as a string-keyed dictionary of boxed values,
 * behind the shared RawCounter contract. The constructor converts the service's sampling type into
 * the contract enum and stores the sessions offset given by the caller. Six counter properties
 * read their values from RawData on each access, with no caching here. All the other contract
 * members read nothing from RawData and return null or a fixed value.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Counters.Command;

using Contracts = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using HiLogsServiceV1V0 = Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.HiLogsServiceV1V0;

public sealed class RawCounterV1V0 : Contracts.Counters.RawCounter
{
    #region Life cycle

    public RawCounterV1V0(
        IDictionary<string, object> rawData,
        HiLogsServiceV1V0.SamplingType samplingType,
        int sessionsFromNow) : base(rawData)
    {
        // Only the three listed service sampling types have a contract equivalent. Any other
        // value, such as an out-of-range integer cast to the enum, throws
        // ArgumentOutOfRangeException before SessionsFromNow is assigned, so no instance is
        // created.
        this.SamplingType = samplingType switch
        {
            HiLogsServiceV1V0.SamplingType.TotalCounter => Contracts.Counters.SamplingType.Total,
            HiLogsServiceV1V0.SamplingType.SessionLevelCounter => Contracts.Counters.SamplingType.SessionLevel,
            HiLogsServiceV1V0.SamplingType.DailyLevelCounter => Contracts.Counters.SamplingType.DailyLevel,
            _ => throw new ArgumentOutOfRangeException(nameof(samplingType), samplingType, null)
        };
        this.SessionsFromNow = sessionsFromNow;
    }

    #endregion

    #region Properties

    public override Contracts.Counters.SamplingType SamplingType { get; }

    public override int SessionsFromNow { get; }

    /// <summary>
    /// The 'as uint?' cast gives null unless the stored value is a boxed uint. For example, a boxed
    /// int 5 under this key reads as null, not 5, and so does a null entry. The five counters below
    /// behave the same way.
    /// </summary>
    public override uint? SessionCounters => this.RawData[HiLogsServiceV1V0.CountersKeys.SessionCounter] as uint?;

    public override uint? ChargeTime => this.RawData[HiLogsServiceV1V0.CountersKeys.ChargeTime] as uint?;

    public override uint? ChargeTimeRecovery => this.RawData[HiLogsServiceV1V0.CountersKeys.ChargeTimeRecovery] as uint?;

    public override uint? PowerOffCounter => this.RawData[HiLogsServiceV1V0.CountersKeys.PowerOffCounter] as uint?;

    public override uint? OnTime => this.RawData[HiLogsServiceV1V0.CountersKeys.OnTime] as uint?;

    public override uint? ChargeTimeIdle => this.RawData[HiLogsServiceV1V0.CountersKeys.ChargeTimeIdle] as uint?;

    public override Contracts.Counters.InputLevels? OwnVoice => null;

    public override Contracts.Counters.InputLevels? Environment => null;

    public override Contracts.Counters.UsageDurations? UsageDurations => null;
        
    public override Contracts.Counters.ProgramValues? VolumeOffset => null;

    public override Contracts.Counters.StreamingUsage? StreamingUsage => null;
    
    public override Contracts.Counters.ProgramValues? ProgramUsage => null;

    public override Contracts.Counters.AttenuationValues? OfbmAttenuation => null;

    public override Contracts.Counters.HiTimeStamp? SessionTimestamp => null;

    public override Contracts.Counters.PowerMgtStatus? PowerMgtStatus => null;

    public override Contracts.Counters.SensorFusedAudiology? SensorFusedAudiology => null;

    public override uint? WearTime => null;

    public override Contracts.Counters.PrimaryAppVersion? PrimaryAppVersion => null;

    /// <summary>
    /// This is a fixed 15 minutes for this record type, whatever the raw data holds.
    /// </summary>
    public override TimeSpan MaxReadTimeError => TimeSpan.FromMinutes(15);

    #endregion
}
