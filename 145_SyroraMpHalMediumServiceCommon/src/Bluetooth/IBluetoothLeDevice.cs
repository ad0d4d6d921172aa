/*
 * BLE device contract covering connect and disconnect, bonding, RSSI, and GATT access by service
 * and characteristic UUID strings. Reads, writes, notification setup and discovery are
 * asynchronous. WriteWithResponseAsync yields an AttResponse, while WriteAsync yields nothing.
 * Connection changes, GATT errors and notifications arrive through events. Port and ConnectionId
 * are settable, and FittingService, IsReady and Mtu are read-only.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
	public interface IBluetoothLeDevice
	{
		IFittingService FittingService { get; }
		bool IsReady { get; }
		int Mtu { get; }
		string Port { get; set; }
		string ConnectionId { get; set; }

		event EventHandler<DeviceConnectionStatusChangedEventArgs> ConnectionStateChanged;
		event EventHandler<DeviceGattErrorEventArgs> GattErrorOccurred;
		event EventHandler<NotificationReceivedEventArgs> NotificationReceived;

		Task ConnectAsync(ConnectOptions connectOptions = null);
		Task DisconnectAsync();
		Task<IReadOnlyDictionary<string, string>> ReadFittingServiceGattCharacteristicsAsync();
		Task<byte[]> ReadCharacteristicValueAsync(string serviceUuid, string characteristicUuid);
		Task<AttResponse> WriteWithResponseAsync(string serviceUuid, string characteristicUuid, byte[] data);
		Task WriteAsync(string serviceUuid, string characteristicUuid, byte[] data);
		Task EnsureNotificationsEnabledAsync(string serviceUuid, IEnumerable<string> characteristicUuids);
		Task SetNotificationsAsync(bool enable, string serviceUuid, params string[] characteristicUuids);
		void Close();
		Task RemoveBondAsync();
		Task CreateBondAsync();
		Task<int> GetRssiAsync();
		/// <summary>
		/// ValidatePrerequisite is synchronous and takes the same service-to-characteristics map as
		/// DiscoverCharacteristicsAsync.
		/// </summary>
		void ValidatePrerequisite(IDictionary<string, IEnumerable<string>> characteristicUuidsByServiceUuid);
		Task DiscoverCharacteristicsAsync(IDictionary<string, IEnumerable<string>> characteristicUuidsByServiceUuid);
		string[] GetGattServiceUids();
		Task<string[]> GetGattServiceUidsAsync();
		Task<string[]> GetGattCharacteristicsForServiceAsync(string serviceUuid);
	}
}
