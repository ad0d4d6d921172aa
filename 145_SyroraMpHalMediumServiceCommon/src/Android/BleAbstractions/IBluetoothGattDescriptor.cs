/*
 * GATT descriptor exposing only the byte value that enables notifications.
 */
namespace Syrora.MpHal.MediumService.Common.Android.BleAbstractions
{
	public interface IBluetoothGattDescriptor
	{
		byte[] EnableNotificationValue { get; }
	}
}
