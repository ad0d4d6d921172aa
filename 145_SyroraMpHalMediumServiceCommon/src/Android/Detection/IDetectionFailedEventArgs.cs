/*
 * Carries the BluetoothScanFailure reason of a failed detection.
 */
namespace Syrora.MpHal.MediumService.Common.Android.Detection
{
	public interface IDetectionFailedEventArgs
	{
		BluetoothScanFailure ScanFailure { get; }
	}
}
