namespace Syrora.MpHal.MediumService
{
    /// <summary>
    /// Only the first four members have explicit values; Off is 4 and the rest continue from there.
    /// </summary>
    public enum BluetoothState
    {
        Connected = 0,
        Connecting = 1,
        Disconnected = 2,
        Disconnecting = 3,
        Off,
        On,
        TurningOff,
        TurningOn,

        // Adapter states reported only while Bluetooth LE alone is on, and the platform's names.
        BleTurningOn,
        BleOn,
        BleTurningOff,
        STATE_ON = On,
        STATE_TURNING_ON = TurningOn,
    }
}
