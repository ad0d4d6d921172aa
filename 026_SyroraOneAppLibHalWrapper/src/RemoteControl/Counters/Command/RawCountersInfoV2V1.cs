/*
 * Presents the counter-log metadata of the version 2.1 hi-logs service through the RawCountersInfo
 * contract, taking its keys from HiLogsServiceV2V1.CountersLogInfoKeys. Values are read from
 * RawData each time a property is accessed. The six session counts are returned as nullable ints,
 * and the two timestamps become HiTimeStamp values built from integer seconds.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Counters.Command;

using Contracts = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using HiLogsServiceV2V1 = Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices.HiLogsServiceV2V1;

public sealed class RawCountersInfoV2V1 : Contracts.Counters.RawCountersInfo
{
    #region Life cycle

    public RawCountersInfoV2V1(IDictionary<string, object> rawData) : base(rawData)
    {
    }

    #endregion

    #region Properties

    /// <summary>
    /// A boxed int under this key is returned as is. A null entry, or a value of any other type
    /// such as a boxed uint 3, gives null.
    /// </summary>
    public override int? MaxDailySessions
        => this.RawData[HiLogsServiceV2V1.CountersLogInfoKeys.MaxDailySessions] as int?;

    public override int? MaxMonthlySessions
        => this.RawData[HiLogsServiceV2V1.CountersLogInfoKeys.MaxMonthlySessions] as int?;

    public override int? MaxFittingSessions
        => this.RawData[HiLogsServiceV2V1.CountersLogInfoKeys.MaxFittingSessions] as int?;

    public override int? AvailableDailySessions
        => this.RawData[HiLogsServiceV2V1.CountersLogInfoKeys.AvailableDailySessions] as int?;

    public override int? AvailableMonthlySessions
        => this.RawData[HiLogsServiceV2V1.CountersLogInfoKeys.AvailableMonthlySessions] as int?;

    public override int? AvailableFittingSessions
        => this.RawData[HiLogsServiceV2V1.CountersLogInfoKeys.AvailableFittingSessions] as int?;

    public override Contracts.Counters.HiTimeStamp? FittingTimestamp
    {
        get
        {
            // Only an int value reaches FromHearingInstrumentTimeSeconds. A null entry or any
            // other type makes the property return null.
            if (this.RawData[HiLogsServiceV2V1.CountersLogInfoKeys.FittingTimestamp] is not int hiTimeStampInt)
                return null;
            return Contracts.Counters.HiTimeStamp.FromHearingInstrumentTimeSeconds(hiTimeStampInt);
        }
    }

    public override Contracts.Counters.HiTimeStamp? LastClearedTimestamp
    {
        get
        {
            // The last-cleared time follows the same rule as the fitting time, using its own key.
            if (this.RawData[HiLogsServiceV2V1.CountersLogInfoKeys.LastClearedTimestamp] is not int hiTimeStampInt)
                return null;
            return Contracts.Counters.HiTimeStamp.FromHearingInstrumentTimeSeconds(hiTimeStampInt);
        }
    }

    #endregion
}
