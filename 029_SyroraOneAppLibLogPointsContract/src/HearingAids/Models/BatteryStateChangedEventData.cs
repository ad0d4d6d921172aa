/*
 * Immutable snapshot of one side's battery readings, passed to LogBatteryStateChangedEvent. The
 * constructor copies each argument into a get-only property without checks, so values are kept as
 * given. Only Side and BatteryLevel are required. The nullable members let a caller leave out
 * readings it does not have.
 */
namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models;

public sealed class BatteryStateChangedEventData
{
    public BatteryStateChangedEventData(
        InternalFramework.Side side,
        int batteryLevel,
        int? remainCharge,
        bool? batteryLow,
        bool? discharging,
        int? fastAvgCurrentDraw,
        TimeSpan? calculatedRemainingTime)
    {
        this.Side = side;
        this.BatteryLevel = batteryLevel;
        this.RemainCharge = remainCharge;
        this.BatteryLow = batteryLow;
        this.Discharging = discharging;
        this.FastAvgCurrentDraw = fastAvgCurrentDraw;
        this.CalculatedRemainingTime = calculatedRemainingTime;
    }

    public InternalFramework.Side Side { get; }

    public int BatteryLevel { get; }

    public int? RemainCharge { get; }

    public bool? BatteryLow { get; }

    public bool? Discharging { get; }

    public int? FastAvgCurrentDraw { get; }

    public TimeSpan? CalculatedRemainingTime { get; }
}
