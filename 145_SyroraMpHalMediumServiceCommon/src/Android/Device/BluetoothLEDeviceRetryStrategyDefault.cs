/*
 * Grants a retry only for a lost connection, and only while a countdown of three remains and the
 * optional cancellation token has not fired.
 */
using System.Threading;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor;

namespace Syrora.MpHal.MediumService.Common.Android.Device;

public class BluetoothLEDeviceRetryStrategyDefault : IBluetoothLEDeviceRetryStrategy
{
    private const int MaxRetries = 3;

    private readonly CancellationToken cancellationToken;
    private int retries = MaxRetries;

    public BluetoothLEDeviceRetryStrategyDefault(CancellationToken cancellationToken = new CancellationToken())
    {
        this.cancellationToken = cancellationToken;
    }

    public bool DoRetry(FailureReason failureReason)
    {
        retries--;
        return !cancellationToken.IsCancellationRequested && retries > 0 && failureReason == FailureReason.NoConnection;
    }

    public bool RetryAvailable()
    {
        return !cancellationToken.IsCancellationRequested && retries > 0;
    }

    public void Reset(bool skipRetry = false)
    {
        // skipRetry sets the count to 1, so RetryAvailable stays true but the next DoRetry drops
        // it to 0 and refuses.
        retries = skipRetry ? 1 : MaxRetries;
    }
}
