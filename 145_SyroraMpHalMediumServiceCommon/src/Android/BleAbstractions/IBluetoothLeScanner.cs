/*
 * Starts and stops BLE scans, with a separate start and stop pair for already bonded devices.
 */
namespace Syrora.MpHal.MediumService.Common.Android.BleAbstractions
{
	public interface IBluetoothLeScanner
	{
		void StopScan();
		void StartScan(bool resumeFromPreviousScan);
		void StartScanAlreadyBonded();
		void StopScanAlreadyBonded();
	}
}
