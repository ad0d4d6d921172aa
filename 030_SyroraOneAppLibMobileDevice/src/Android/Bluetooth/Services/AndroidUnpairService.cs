/*
 * Removes the bond with a paired Bluetooth device whose address equals the string passed as port.
 * It searches the adapter's bonded devices for an exact, case-sensitive match. If one is found, it
 * calls the device's removeBond method through Java reflection. With no match or no adapter,
 * nothing happens.
 */
using Java.Lang.Reflect;

namespace Syrora.OneApp.Lib.MobileDevice.Android.Bluetooth.Services;

public sealed class AndroidUnpairService : IUnpairService
{
    private readonly INativeServiceProvider _bluetoothManagerProvider;

    public AndroidUnpairService(INativeServiceProvider bluetoothManagerProvider)
    {
        this._bluetoothManagerProvider = bluetoothManagerProvider;
    }

    public void UnpairDevice(string port)
    {
        var bluetoothDevice = GetBluetoothDevice(port);

        if (bluetoothDevice is not null)
        {
            UnpairBluetoothDevice(bluetoothDevice);
        }
    }

    private BluetoothDevice? GetBluetoothDevice(string port)
    {
        var pairedDevices = this._bluetoothManagerProvider.BluetoothAdapter?.BondedDevices;

        var bluetoothDevice = pairedDevices?.FirstOrDefault(p => p.Address == port);

        return bluetoothDevice;
    }

    private void UnpairBluetoothDevice(BluetoothDevice device)
    {
        // The value returned by Invoke is discarded, so the caller never learns whether unbonding
        // succeeded.
        var method = device.Class.GetMethod("removeBond", null);
        method.Invoke(device, null);
    }
}
