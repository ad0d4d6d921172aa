/*
 * Pairs a battery-state observable with a HandleEvent that receives a service event with its port
 * and BatteryService.
 */
using Syrora.MpHal.MfDServiceManager;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Utl;

public interface IBatteryCallbackProcessor
{
    IObservable<HalBatteryState> BatteryStateObservable { get; }

    void HandleEvent(string port, MfdServiceEvent notification, BatteryService service);
}
