/*
 * Builds one merged stream of battery telemetry events for the left and right hearing aids. Each
 * side's raw battery data only passes on when its level changes. If the time tracker reports
 * support, each reading is paired with that side's latest remaining-time estimate; otherwise
 * events carry no time left.
 */
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models;

namespace Syrora.OneApp.Module.RemoteControl.Core.Logpoints.Loggers;

internal sealed class BatteryAnalyticsLogger : ISoundControlTelemetryLogger
{
    private ISessionStateTracker _sessionStateTracker;
    private IBatteryManager _batteryManager;
    private IBatteryTimeTracker _batteryTimeTracker;
    private IHearingAidsEventLogger _hearingAidsEventLogger;

    public BatteryAnalyticsLogger(
        ISessionStateTracker sessionStateTracker,
        IBatteryManager batteryManager,
        IBatteryTimeTracker batteryTimeTracker,
        IHearingAidsEventLogger eventLogger
    )
    {
        _sessionStateTracker = sessionStateTracker;
        _batteryManager = batteryManager;
        _batteryTimeTracker = batteryTimeTracker;
        _hearingAidsEventLogger = eventLogger;
    }

    /// <summary>
    /// IsSupported is read once, when the stream is built, so later changes in support do not
    /// switch between the two shapes.
    /// </summary>
    private IObservable<BatteryStateChangedEventData> GetBatteryStateChangedDataSource() =>
        !_batteryTimeTracker.IsSupported()
            ? Observable.Merge(GetEventSourceWithoutTimeLeft(Side.Left), GetEventSourceWithoutTimeLeft(Side.Right))
            : Observable.Merge(GetEventSourceWithTimeLeft(Side.Left), GetEventSourceWithTimeLeft(Side.Right));

    /// <summary>
    /// CombineLatest stays silent until both the level and the time-left stream have emitted once.
    /// After that, a change in either one emits an event that reuses the other's latest value.
    /// </summary>
    private IObservable<BatteryStateChangedEventData> GetEventSourceWithTimeLeft(Side side) =>
        GetRawDataForSide(side)
            .CombineLatest(GetTimeLeftForSide(side), (raw, timeLeft) => CreateBatteryChangeEvent(side, raw, timeLeft));

    private IObservable<BatteryStateChangedEventData> GetEventSourceWithoutTimeLeft(Side side) =>
        GetRawDataForSide(side)
            .Select(data => CreateBatteryChangeEvent(side, data));

    /// <summary>
    /// Keyed on Level alone, so a change in RemainingCharge or Charging at an unchanged level
    /// produces no event.
    /// </summary>
    private IObservable<BatteryRawData> GetRawDataForSide(Side side) =>
        _batteryManager.BatteryDataStream
            .Select(d => d.GetDataForSide(side))
            .WithValue()
            .DistinctUntilChanged(d => d.Level); // Only log when battery level changes

    /// <summary>
    /// The tracker object itself is cast to an observable, so it must implement
    /// IObservable&lt;HiData&lt;TimeSpan?&gt;&gt; or building the stream throws
    /// InvalidCastException. TotalMinutes is fractional, so 90 s (1.5) and 95 s (about 1.58) count
    /// as a change.
    /// </summary>
    private IObservable<TimeSpan> GetTimeLeftForSide(Side side) =>
        ((IObservable<HiData<TimeSpan?>>)_batteryTimeTracker)
            .Select(d => d.GetDataForSide(side))
            .WithValue()
            .DistinctUntilChanged(d => d.TotalMinutes); // Only log when the time left changes

    /// <summary>
    /// Discharging is the negation of Charging, and a null Charging stays null. The timeLeft
    /// parameter is null for the stream that has no time support.
    /// </summary>
    private static BatteryStateChangedEventData CreateBatteryChangeEvent(Side side,
        BatteryRawData data, TimeSpan? timeLeft = null) =>
        new(
            side: side,
            batteryLevel: data.Level,
            remainCharge: data.RemainingCharge,
            batteryLow: data.BatteryLow,
            discharging: data.Charging is { } c ? !c : null,
            fastAvgCurrentDraw: data.CurrentDraw,
            calculatedRemainingTime: timeLeft
        );
}
