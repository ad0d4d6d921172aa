/*
 * Receives GATT events for a medium; IMediumController exposes a sink of this type through
 * GattNotify. The value-change, connection-state and error callbacks take a connection id and a
 * port, while the BLE connect, disconnect and bonding callbacks take only the port.
 */
namespace Syrora.MpHal.MediumService;

public interface IGattMediumNotify
{
    void NotifyCharacteristicValueChanged(string connectionId, string port, string serviceUid,
        string characteristicsUid, byte[] data);

    void NotifyConnectionStateChanged(string connectionId, string port, ConnectionState newConnectionState);

    void NotifyGattErrorOccurred(string connectionId, string port, int gattStatusCode,
        string gattErrorDescription, ErrorId errorId, string context);

    void NotifyBleStateChangeConnected(string port, string gapDeviceName);

    void NotifyBleStateChangeDisconnected(string port, string gapDeviceName);

    void NotifyBleBondingStateChanged(string port, BluetoothBond bondingState);
}
