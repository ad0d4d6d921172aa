/*
 * Reasons a BLE scan can fail. Numbering starts at 1, so 0 has no name.
 */
namespace Syrora.MpHal.MediumService.Common.Android.Detection
{
	public enum BluetoothScanFailure
	{
		AlreadyStarted = 1,
		ApplicationRegistrationFailed = 2,
		InternalError = 3,
		FeatureUnsupported = 4
	}
}
