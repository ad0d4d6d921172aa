/*
 * Publishes battery state for a port whenever the service reports either a state change or a
 * change in current draw, building one HalBatteryState from the notification's values. The service
 * version picks the reader: V2V0 also reads ChargingDone, V1V0 passes null for it, and any other
 * version throws.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Utl;

public sealed class BatteryCallbackProcessor : IBatteryCallbackProcessor
{
    private readonly Subject<HalBatteryState> _batteryStateSubject = new Subject<HalBatteryState>();

    public BatteryCallbackProcessor()
    {
        BatteryStateObservable = _batteryStateSubject.AsObservable();
    }

    public IObservable<HalBatteryState> BatteryStateObservable { get; }

    public void HandleEvent(string port, MfdServiceEvent notification, BatteryService service)
    {
        // The version check sits inside the name check, so an unknown service version only throws
        // for these two event names; all other notifications are ignored.
        if (notification.Name == service.BatteryStateChanged || notification.Name == service.BatteryChangedCurrentDraw)
        {
            if (service is BatteryServiceV1V0 serviceV1V0)
            {
                HandleBatteryStateChangedV1V0Event(port, notification, serviceV1V0);
            }
            else if (service is BatteryServiceV2V0 serviceV2V0)
            {
                HandleBatteryStateChangedV2V0Event(port, notification, serviceV2V0);
            }
            else
            {
                throw new InvalidOperationException($"Unknown service: {service.Name}");
            }
        }
    }

    private void HandleBatteryStateChangedV2V0Event(string port, MfdServiceEvent notification, BatteryServiceV2V0 service)
    {
        // Level is the only required value: if it can't be read, nothing is published.
        if (notification.TryGetPathValue(service.LevelKey, out int level))
        {
            // The results of these optional reads are ignored, so the state is published whether
            // or not each value is present.
            notification.TryGetPathValue(service.RemainingCharge, out int? remainingCharge);
            notification.TryGetPathValue(service.FastAvgCurrentDraw, out int? currentDischargeInMa);
            notification.TryGetPathValue(service.BatteryLow, out bool? batteryLow);
            notification.TryGetPathValue(service.IsDischarging, out bool? isCharging);
            notification.TryGetPathValue(service.ChargingDone, out bool? chargingDone);

            _batteryStateSubject.OnNext(new HalBatteryState(port, level, remainingCharge, currentDischargeInMa, batteryLow, isCharging, chargingDone));
        }
    }

    private void HandleBatteryStateChangedV1V0Event(string port, MfdServiceEvent notification, BatteryServiceV1V0 service)
    {
        if (notification.TryGetPathValue(service.LevelKey, out int level))
        {
            notification.TryGetPathValue(service.RemainingCharge, out int? remainingCharge);
            notification.TryGetPathValue(service.FastAvgCurrentDraw, out int? currentDischargeInMa);
            notification.TryGetPathValue(service.BatteryLow, out bool? batteryLow);
            notification.TryGetPathValue(service.IsDischarging, out bool? isCharging);

            // The V1V0 service offers no charging-done value, so that slot is always null for this
            // version.
            _batteryStateSubject.OnNext(new HalBatteryState(port, level, remainingCharge, currentDischargeInMa, batteryLow, isCharging, null));
        }
    }
}
