/*
 * Why an operation failed. Other is 0, so it is the default value.
 */
namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor
{
	public enum FailureReason
	{
		Other = 0,
		StartFailed = 1,
		GattError = 2,
		NoConnection = 3,
		Timeout = 4,
		BluetoothTurnedOff = 5
	}
}
