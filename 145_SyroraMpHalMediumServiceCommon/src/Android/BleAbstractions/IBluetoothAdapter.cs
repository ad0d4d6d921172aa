/*
 * Gives asynchronous access to the local adapter: its Bluetooth state, the bonded devices, a
 * remote device looked up by address, the bonded medium ports, and the BLE scanner.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Common.Android.BleAbstractions
{
	public interface IBluetoothAdapter
	{
		Task<BluetoothState> GetBluetoothStateAsync();
		Task<IEnumerable<IBleDevice>> GetBondedDevicesAsync();
		Task<IBleDevice> GetRemoteDeviceAsync(string deviceAddress);
		Task<IEnumerable<string>> GetMediumBondedPortsAsync();
		Task<IBluetoothLeScanner> GetBleScannerAsync();
	}
}
