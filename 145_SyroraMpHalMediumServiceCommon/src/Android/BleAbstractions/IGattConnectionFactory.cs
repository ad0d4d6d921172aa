/*
 * Builds an IGattConnection from a device and its GATT client.
 */
namespace Syrora.MpHal.MediumService.Common.Android.BleAbstractions
{
	public interface IGattConnectionFactory
	{
		IGattConnection Create(IBleDevice bleDevice, IBluetoothGatt bluetoothGatt);
	}
}
