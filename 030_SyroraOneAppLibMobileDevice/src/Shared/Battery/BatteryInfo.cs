/*
 * Wraps the MAUI Battery API as an observable of charge state, plus direct readings. Each
 * BatteryInfoChanged event is mapped to a fresh reading, and repeats are dropped.
 * Replay(1).AutoConnect shares one event subscription among observers and hands late subscribers
 * the last state.
 */
using System.Reactive.Linq;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Battery;
using Microsoft.Maui.Devices;

namespace Syrora.OneApp.Lib.MobileDevice.Shared.Battery;

public sealed class BatteryInfo : IBatteryInfo
{
    private readonly IObservable<ChargeState> _chargeState;

    public BatteryInfo()
    {
        var rawStateObservable = Observable
            .FromEventPattern<BatteryInfoChangedEventArgs>(
                ev => Microsoft.Maui.Devices.Battery.BatteryInfoChanged += ev,
                ev => Microsoft.Maui.Devices.Battery.BatteryInfoChanged -= ev)
            .Select(x => CurrentChargeState);

        // Defer takes the starting reading when the first observer connects rather than at
        // construction; AutoConnect then leaves the event handler attached.
        _chargeState = Observable.Defer(() => rawStateObservable
                .DistinctUntilChanged()
                .StartWith(CurrentChargeState))
            .Replay(1)
            .AutoConnect();
    }

    public ChargeState CurrentChargeState => new(IsCharging, ReadChargeBatteryLevel());

    public IDisposable Subscribe(IObserver<ChargeState> observer)
        => _chargeState.Subscribe(observer);

    private static bool IsCharging =>
        Microsoft.Maui.Devices.Battery.State == BatteryState.Charging || 
        Microsoft.Maui.Devices.Battery.State == BatteryState.Full;

    private double ReadChargeBatteryLevel()
    {
        var level = Microsoft.Maui.Devices.Battery.ChargeLevel;
        // A negative level means no battery and is reported as 1.0, a full charge.
        return IsDeviceRunningWithoutBattery(level) ? 1.0 : level;
    }

    /// <summary>
    /// Any status other than On or Off maps to null.
    /// </summary>
    public bool? EnergySaverStatus => Microsoft.Maui.Devices.Battery.EnergySaverStatus switch
    {
        Microsoft.Maui.Devices.EnergySaverStatus.On => true,
        Microsoft.Maui.Devices.EnergySaverStatus.Off => false,
        _ => null
    };

    private static bool IsDeviceRunningWithoutBattery(double batteryLevel) => batteryLevel < 0;
}
