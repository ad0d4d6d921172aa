/*
 * Grants a retry while a countdown budget of three remains and the failure is a lost connection, a
 * timeout or a GATT error.
 */
using System.Linq;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor;

namespace Syrora.MpHal.MediumService.Common.Android.Device;

public class BluetoothLEDeviceRetryStrategyConnect : IBluetoothLEDeviceRetryStrategy
{
    private const int MaxRetries = 3;
    private static readonly FailureReason[] RetryReasons = new[]
    {
        FailureReason.NoConnection,
        FailureReason.Timeout,
        FailureReason.GattError
    };

    private int retries = MaxRetries;

    public bool DoRetry(FailureReason failureReason)
    {
        // Decrementing before the check means a fresh budget grants at most two retries: 3→2 true,
        // 2→1 true, 1→0 false.
        retries--;
        return retries > 0 && RetryReasons.Contains(failureReason);
    }

    public bool RetryAvailable()
    {
        return retries > 0;
    }

    public void Reset(bool skipRetry = false)
    {
        retries = skipRetry ? 1 : 3;
    }
}
