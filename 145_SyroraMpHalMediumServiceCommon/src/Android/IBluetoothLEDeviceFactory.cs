/*
 * Disposable factory that builds a BluetoothLEDevice for an IBleDevice. It wires in connection and
 * characteristic observers, a connect-and-retry time span, connection priority, streaming
 * capability and the reconnection strategy container. The retry strategy is optional and defaults
 * to null.
 */
using System;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.Device;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor;

namespace Syrora.MpHal.MediumService.Common.Android;

public interface IBluetoothLEDeviceFactory : IDisposable
{
    BluetoothLEDevice Create(IBleDevice device, IConnectionStateObserver connectionObserver,
        ICharacteristicObserver characteristicObserver, TimeSpan connectionAndRetrySpan,
        BluetoothGattConnectionPriority bluetoothGattConnectionPriority, IStreamingCompability streamingCompability,
        IBleReconnectionStrategyContainer reconnectionStrategyContainer,
        IBluetoothLEDeviceRetryStrategy? bluetoothLeDeviceRetryStrategy = null);
}
