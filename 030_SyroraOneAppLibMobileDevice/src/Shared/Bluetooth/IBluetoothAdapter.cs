/*
 * Current Bluetooth state as a nullable flag, plus an observable of state changes; disposable.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Shared.Bluetooth;

public interface IBluetoothAdapter:IDisposable
{
    bool? IsActive { get; }

    IObservable<bool> BluetoothStatesObservable { get; }
}
