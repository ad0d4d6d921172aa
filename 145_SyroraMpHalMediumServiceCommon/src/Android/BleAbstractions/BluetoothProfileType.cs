/*
 * Bluetooth profile kinds with fixed numbers that are not contiguous, such as Gatt at 7.
 */
namespace Syrora.MpHal.MediumService.Common.Android.BleAbstractions
{
	public enum BluetoothProfileType
	{
		Headset = 1,
		A2dp = 2,
		Health = 3,
		Gatt = 7,
		GattServer = 8,
		Sap = 10
	}
}
