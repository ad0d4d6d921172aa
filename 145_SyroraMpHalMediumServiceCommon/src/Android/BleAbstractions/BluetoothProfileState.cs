/*
 * Connection states of a Bluetooth profile, plus one for Bluetooth being off.
 */
namespace Syrora.MpHal.MediumService.Common.Android.BleAbstractions
{
	public enum BluetoothProfileState
	{
		Disconnected = 0,
		Connecting = 1,
		Connected = 2,
		Disconnecting = 3,
		BluetoothOff = 4
	}
}
