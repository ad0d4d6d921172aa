/*
 * Turns the raw per-side battery time estimates into values meant for display. Each left/right
 * pair from the raw tracker is first scaled down by a pessimistic factor that depends on the
 * remaining minutes. The result is then rounded down to a step that grows with the time left. Each
 * Subscribe call builds its own pipeline over the raw tracker, and the support check is simply
 * passed through.
 */
using System;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.Session.Contracts;

namespace Syrora.OneApp.Module.HearingAids.Core.Battery;

public class BatteryDisplayTimeTracker : IBatteryDisplayTimeTracker
{
    private readonly IBatteryTimeTracker _rawBatteryTracker;

    public BatteryDisplayTimeTracker(IBatteryTimeTracker rawBatteryTracker)
    {
        _rawBatteryTracker = rawBatteryTracker;
    }

    public bool IsSupported()
    {
        return _rawBatteryTracker.IsSupported();
    }

    public IDisposable Subscribe(IObserver<HiData<TimeSpan?>> observer)
    {
        // The factor is applied before rounding, so rounding sees the reduced value: 100 raw
        // minutes becomes 100 × 0.95 = 95, which falls in the 60–300 band and is rounded down to a
        // 15-minute step, giving 90.
        return _rawBatteryTracker.Select(ApplyPessimisticFactor)
            .Select(ApplyResolution)
            .Subscribe(observer);
    }

    private static HiData<TimeSpan?> ApplyResolution(HiData<TimeSpan?> input)
    {
        return new HiData<TimeSpan?>(ApplyResolution(input.Left), ApplyResolution(input.Right));
    }

    /// <summary>
    /// A null, negative or not-a-number measurement matches no band and returns null, and so does
    /// anything at or above int.MaxValue minutes. For example, 47 minutes falls in the 0–60 band
    /// and becomes 45.
    /// </summary>
    private static TimeSpan? ApplyResolution(TimeSpan? rawMeasurement)
    {
        var rawMeasurementMins = rawMeasurement?.TotalMinutes;
        switch (rawMeasurementMins)
        {
            case {} value when IsInRange(value,
                minValueInclusive: 0,
                maxValueExclusive: 60):
            {
                return RoundDownToMinutes(rawMeasurement!.Value, 5);
            }

            case {} value when IsInRange(value,
                minValueInclusive: 60,
                maxValueExclusive: 5 * 60):
            {
                return RoundDownToMinutes(rawMeasurement!.Value, 15);
            }

            case {} value when IsInRange(value,
                minValueInclusive: 5 * 60,
                maxValueExclusive: 10 * 60):
            {
                return RoundDownToMinutes(rawMeasurement!.Value, 30);
            }

            case {} value when IsInRange(value,
                minValueInclusive: 10 * 60,
                maxValueExclusive: int.MaxValue):
            {
                return RoundDownToMinutes(rawMeasurement!.Value, 60);
            }

            default:
            {
                return null;
            }
        }
    }

    private static HiData<TimeSpan?> ApplyPessimisticFactor(HiData<TimeSpan?> data)
    {
        var resultLeft = data.Left is { } left 
            ? ApplyFactor(left)
            : data.Left;
        
        var resultRight = data.Right is { } right
            ? ApplyFactor(right)
            : data.Right;
        
        return new HiData<TimeSpan?>(resultLeft, resultRight);
    }

    private static TimeSpan ApplyFactor(TimeSpan timeLeft)
    {
        // The shorter the time left, the harder it is cut: 45 minutes is multiplied by 0.68 and
        // becomes 30.6. Values of 180 minutes or more, and negative values, fall through to 1.0
        // and stay unchanged.
        var pessimisticFactor = timeLeft.TotalMinutes switch
        {
            { } batteryUsageMinutes when IsInRange(batteryUsageMinutes, minValueInclusive: 0, maxValueExclusive: 30) => 0.50,
            { } batteryUsageMinutes when IsInRange(batteryUsageMinutes, minValueInclusive: 30, maxValueExclusive: 60) => 0.68,
            { } batteryUsageMinutes when IsInRange(batteryUsageMinutes, minValueInclusive: 60, maxValueExclusive: 90) => 0.78,
            { } batteryUsageMinutes when IsInRange(batteryUsageMinutes, minValueInclusive: 90, maxValueExclusive: 180) => 0.95, _ => 1.0,
        };

        // Apply pessimistic factor
        return TimeSpan.FromMinutes(timeLeft.TotalMinutes * pessimisticFactor);
    }

    private static TimeSpan RoundDownToMinutes(TimeSpan measurement, int minutes)
    {
        // Subtracting the remainder truncates to a multiple of the step: 137.5 % 15 = 2.5, so the
        // result is 135 minutes.
        var minutesRounded = measurement.TotalMinutes - (measurement.TotalMinutes % minutes);
        return TimeSpan.FromMinutes(minutesRounded);
    }

    private static bool IsInRange(double value, int minValueInclusive, int maxValueExclusive)
    {
        return value >= minValueInclusive && value < maxValueExclusive;
    }
}
