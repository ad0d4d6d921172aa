/*
 * Synchronous Bluetooth control that reports success as a bool; paired devices come back as a
 * single string.
 */
namespace Galmeria.Cosmos
{
    public interface IBluetooth
    {
        bool ClearPairings();

        bool Connect();

        bool Disconnect();

        bool GetPairedDevices(out string devices);

        bool DeletePairedDevice(string device);

        event OnPairingEndEvent OnPairingEnd;
    }
}
