// Stand-in for a hearing instrument's wired programming medium: the GATT and remote-medium faces of a medium without Bluetooth.
using Syrora.MpHal.MediumService;

namespace HearingInstrument.StandIn
{
    /// <summary>
    /// GATT face of the wired medium: there is no Bluetooth link, so its events are never raised and
    /// GATT operations are not available; the connection state is the medium's.
    /// </summary>
    internal sealed class WiredGattMedium : IGattMedium
    {
        private readonly IMediumService medium;

        public WiredGattMedium(IMediumService medium)
        {
            this.medium = medium;
        }

        public event EventHandler<CharacteristicValueChangedEventArgs> CharacteristicValueChanged { add { } remove { } }

        public event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged { add { } remove { } }

        public event EventHandler<GattErrorEventArgs> GattErrorOccurred { add { } remove { } }

        public event EventHandler<BleStateChangedEventArgs> BleStateChanged { add { } remove { } }

        public event EventHandler<BleBondingStateChangedEventArgs> BleBondingStateChanged { add { } remove { } }

        public Task<bool> IsConnectedAsync(string connectionId, string port) => medium.IsConnectedAsync(connectionId, port);

        public Task<int> GetMtuAsync(string connectionId, string port) => throw NoGatt();

        public Task<int> GetRssiAsync(string connectionId, string port) => throw NoGatt();

        public Task<string[]> GetGattServicesAsync(string connectionId, string port) => throw NoGatt();

        public Task<string[]> GetGattCharacteristicsForServiceAsync(string connectionId, string port, string serviceUid) => throw NoGatt();

        public Task<byte[]> ReadGattCharacteristicAsync(string connectionId, string port, string serviceUid, string characteristicsUid) => throw NoGatt();

        public Task EnableNotificationAsync(string connectionId, string port, string serviceUid, string characteristicUid) => throw NoGatt();

        public Task DisableNotificationAsync(string connectionId, string port, string serviceUid, string characteristicUid) => throw NoGatt();

        public Task<AttResponse> WriteGattCharacteristicAsync(string connectionId, string port, string serviceUid, string characteristicsUid, byte[] data) => throw NoGatt();

        public Task WriteGattCharacteristicWithoutResponseAsync(string connectionId, string port, string serviceUid, string characteristicsUid, byte[] data) => throw NoGatt();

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
