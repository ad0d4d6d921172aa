/*
 * Callback handed a device found by the already-bonded scan.
 */
namespace Syrora.MpHal.MediumService.Common.Android.BleAbstractions
{
	public interface IBluetoothScanAlreadyBondedCallback
	{
		void OnAlreadyBondedDeviceDiscovered(IBleDevice device);
	}
}
