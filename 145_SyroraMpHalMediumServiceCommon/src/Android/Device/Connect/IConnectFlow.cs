/*
 * Connects one BLE device asynchronously and yields a ConnectedState. Every dependency is passed
 * per call: the executor, connection priority, requested MTU, a span for connecting and retrying,
 * streaming support, reconnection strategies and a logger provider. The trailing ILogger is
 * optional and defaults to null.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.Device.State;

namespace Syrora.MpHal.MediumService.Common.Android.Device.Connect
{
	public interface IConnectFlow
	{
		Task<ConnectedState> ConnectAsync(IBluetoothLEOperationExecutor operationExecutor, IBleDevice bleDevice, BluetoothGattConnectionPriority gattConnectionPriority, int requestedMtuSize, TimeSpan connectionAndRetrySpan, IStreamingCompability streamingCompability, IBleReconnectionStrategyContainer reconnectionStrategyContainer, ILoggerProvider loggerProvider, ILogger logger = null);
	}
}
