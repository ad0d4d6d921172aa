/*
 * Exposes whether Bluetooth is active now and an observable of changes to that state.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth;

public interface IBluetoothStateTracker
{
    bool IsActive { get; }
    IObservable<bool> BluetoothStateObservable { get; }
}
