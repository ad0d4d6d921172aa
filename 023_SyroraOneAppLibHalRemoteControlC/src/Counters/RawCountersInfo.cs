/*
 * Abstract header for a counters dump that keeps the raw dictionary as given. Subclasses expose
 * the maximum and available daily, monthly and fitting sessions, along with the fitting and
 * last-cleared timestamps, and any count may be null.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;

public abstract class RawCountersInfo
{
    public IDictionary<string, object> RawData { get; }

    protected RawCountersInfo(IDictionary<string, object> rawData)
    {
        RawData = rawData;
    }

    public abstract int? MaxDailySessions { get; }
    public abstract int? MaxMonthlySessions { get; }
    public abstract int? MaxFittingSessions { get; }
    public abstract int? AvailableDailySessions { get; }
    public abstract int? AvailableMonthlySessions { get; }
    public abstract int? AvailableFittingSessions { get; }
    public abstract HiTimeStamp FittingTimestamp { get; }
    public abstract HiTimeStamp LastClearedTimestamp { get; }
}
