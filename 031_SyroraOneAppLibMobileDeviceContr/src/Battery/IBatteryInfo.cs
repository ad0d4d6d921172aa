/*
 * Observable battery charge contract that exposes the current state and a nullable energy saver
 * status.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Battery;

public interface IBatteryInfo : IObservable<ChargeState>
{
    ChargeState CurrentChargeState { get; }
    bool? EnergySaverStatus { get; }
}
