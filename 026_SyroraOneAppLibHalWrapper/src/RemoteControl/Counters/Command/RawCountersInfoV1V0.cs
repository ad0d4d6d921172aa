/*
 * Presents the counter-log metadata of the version 1.0 hi-logs service through the RawCountersInfo
 * contract, reading each value from the RawData dictionary on every access. Session limits and
 * availabilities come back as nullable ints. The two timestamps are built into HiTimeStamp values
 * from integer seconds. The V2V0 and V2V1 classes repeat this logic against their own service's
 * key set.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Counters.Command;

using Contracts = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using HiLogsServiceV1V0 = Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.HiLogsServiceV1V0;

public sealed class RawCountersInfoV1V0 : Contracts.Counters.RawCountersInfo
{
    #region Life cycle

    public RawCountersInfoV1V0(IDictionary<string, object> rawData) : base(rawData)
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// 'as int?' returns null when the entry is null or holds any other boxed type, including uint.
    /// A value stored with a different numeric type therefore reads as null and does not throw.
    /// </summary>
    public override int? MaxDailySessions
        => this.RawData[HiLogsServiceV1V0.CountersLogInfoKeys.MaxDailySessions] as int?;

    public override int? MaxMonthlySessions
        => this.RawData[HiLogsServiceV1V0.CountersLogInfoKeys.MaxMonthlySessions] as int?;

    public override int? MaxFittingSessions
        => this.RawData[HiLogsServiceV1V0.CountersLogInfoKeys.MaxFittingSessions] as int?;

    public override int? AvailableDailySessions
        => this.RawData[HiLogsServiceV1V0.CountersLogInfoKeys.AvailableDailySessions] as int?;

    public override int? AvailableMonthlySessions
        => this.RawData[HiLogsServiceV1V0.CountersLogInfoKeys.AvailableMonthlySessions] as int?;

    public override int? AvailableFittingSessions
        => this.RawData[HiLogsServiceV1V0.CountersLogInfoKeys.AvailableFittingSessions] as int?;

    public override Contracts.Counters.HiTimeStamp? FittingTimestamp
    {
        get
        {
            // Only a boxed int is converted. A null entry or any other type yields a null
            // timestamp, and LastClearedTimestamp below follows the same rule.
            if (this.RawData[HiLogsServiceV1V0.CountersLogInfoKeys.FittingTimestamp] is not int hiTimeStampInt)
                return null;
            return Contracts.Counters.HiTimeStamp.FromHearingInstrumentTimeSeconds(hiTimeStampInt);
        }
    }

    public override Contracts.Counters.HiTimeStamp? LastClearedTimestamp
    {
        get
        {
            if (this.RawData[HiLogsServiceV1V0.CountersLogInfoKeys.LastClearedTimestamp] is not int hiTimeStampInt)
                return null;
            return Contracts.Counters.HiTimeStamp.FromHearingInstrumentTimeSeconds(hiTimeStampInt);
        }
    }
    #endregion
}
