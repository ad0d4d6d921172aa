/*
 * Retry policy that decides per FailureReason whether to retry, tells whether a retry is
 * available, and resets.
 */
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor;

namespace Syrora.MpHal.MediumService.Common.Android.Device
{
	public interface IBluetoothLEDeviceRetryStrategy
	{
		bool DoRetry(FailureReason failureReason);
		bool RetryAvailable();
		void Reset(bool skipRetry = false);
	}
}
