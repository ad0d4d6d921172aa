// Stand-in for a hearing instrument's programming medium: its GATT face (the instrument's Bluetooth LE attribute table) and remote-medium face.
using Syrora.MpHal.MediumService;

namespace HearingInstrument.StandIn
{
    /// <summary>
    /// GATT face of the medium: reads, writes and notifications of the instrument's GATT attribute
    /// table on the medium's port; link-level GATT operations (MTU, RSSI, bonding) are not available
    /// and connection/BLE-state events are never raised. The connection state is the medium's.
    /// </summary>
    internal sealed class WiredGattMedium : IGattMedium
    {
        private readonly HearingInstrumentMediumService medium;
        private string notifyConnectionId;

        public WiredGattMedium(HearingInstrumentMediumService medium)
        {
            this.medium = medium;
            medium.Instrument.Gatt.Notified += (service, characteristic, value) =>
                CharacteristicValueChanged?.Invoke(this, new CharacteristicValueChangedEventArgs(notifyConnectionId, medium.Port, service, characteristic, value));
        }

        public event EventHandler<CharacteristicValueChangedEventArgs> CharacteristicValueChanged;

        public event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged { add { } remove { } }

        public event EventHandler<GattErrorEventArgs> GattErrorOccurred { add { } remove { } }

        public event EventHandler<BleStateChangedEventArgs> BleStateChanged { add { } remove { } }

        public event EventHandler<BleBondingStateChangedEventArgs> BleBondingStateChanged { add { } remove { } }

        public Task<bool> IsConnectedAsync(string connectionId, string port) => medium.IsConnectedAsync(connectionId, port);

        public Task<int> GetMtuAsync(string connectionId, string port) => throw NoGatt();

        public Task<int> GetRssiAsync(string connectionId, string port) => throw NoGatt();

        public Task<string[]> GetGattServicesAsync(string connectionId, string port) => Run(port, () => medium.Instrument.Gatt.Services);

        public Task<string[]> GetGattCharacteristicsForServiceAsync(string connectionId, string port, string serviceUid) => Run(port, () => medium.Instrument.Gatt.GetCharacteristics(serviceUid));

        public Task<byte[]> ReadGattCharacteristicAsync(string connectionId, string port, string serviceUid, string characteristicsUid) => Run(port, () => medium.Instrument.Gatt.Read(serviceUid, characteristicsUid));

        public Task EnableNotificationAsync(string connectionId, string port, string serviceUid, string characteristicUid) => Run(port, () =>
        {
            notifyConnectionId = connectionId;
            medium.Instrument.Gatt.SetNotification(serviceUid, characteristicUid, true);
            return true;
        });

        public Task DisableNotificationAsync(string connectionId, string port, string serviceUid, string characteristicUid) => Run(port, () =>
        {
            medium.Instrument.Gatt.SetNotification(serviceUid, characteristicUid, false);
            return true;
        });

        public Task<AttResponse> WriteGattCharacteristicAsync(string connectionId, string port, string serviceUid, string characteristicsUid, byte[] data) => Run(port, () =>
        {
            medium.Instrument.Gatt.Write(serviceUid, characteristicsUid, data);
            return new AttResponse(0);
        });

        public Task WriteGattCharacteristicWithoutResponseAsync(string connectionId, string port, string serviceUid, string characteristicsUid, byte[] data) => Run(port, () =>
        {
            medium.Instrument.Gatt.Write(serviceUid, characteristicsUid, data);
            return true;
        });

        private Task<T> Run<T>(string port, Func<T> operation)
        {
            if (port != medium.Port)
            {
                return Task.FromException<T>(new MediumException($"No instrument on port {port}."));
            }

            try
            {
                return Task.FromResult(operation());
            }
            catch (Exception exception)
            {
                return Task.FromException<T>(exception);
            }
        }

        public Task UpdateBondingAsync(string connectionId, string port, BondingOption bondingOption) => throw NoGatt();

        private static NotSupportedException NoGatt() => new("A wired programming medium has no GATT link.");
    }

    /// <summary>
    /// Remote-medium face of the wired medium: it is a local medium, so no remote errors occur.
    /// </summary>
    internal sealed class WiredRemoteMedium : IRemoteMedium
    {
        public event EventHandler<RemoteMediumErrorEventArgs> RemoteMediumError { add { } remove { } }
    }
}
