/*
 * Immutable snapshot of a Bluetooth device's connected flag, optional name and optional port. A
 * change of state produces a new instance rather than mutating this one.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.BluetoothConnectedDevices;

public sealed class BluetoothDeviceConnection(bool isDeviceBluetoothConnected, string? name, string? port)
{
    public bool IsDeviceBluetoothConnected { get; } = isDeviceBluetoothConnected;
    public string? Name { get; } = name;
    public string? Port { get; } = port;

    public static BluetoothDeviceConnection WithNewConnectionState(bool isDeviceBluetoothConnected, BluetoothDeviceConnection old)
    {
        // Name and Port are copied from old, so a null old throws NullReferenceException.
        return new BluetoothDeviceConnection(isDeviceBluetoothConnected, old.Name, old.Port);
    }
}
