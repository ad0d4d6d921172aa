/*
 * Runs a device detection scan that can be stopped, and reports GATT errors through
 * GattErrorOccurred. ScanAsync receives all its collaborators as arguments, so nothing about them
 * is stored by this contract. These are the operation executor, adapter, scan callback, scan
 * window limitation and logger provider. It also takes a predicate over discovery data and an
 * action taking a string and that data.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.Utils;
using Syrora.MpHal.MediumService.Common.Bluetooth;

namespace Syrora.MpHal.MediumService.Common.Android.Detection
{
	public interface IDetectFlow
	{
		Task ScanAsync(IBluetoothLEOperationExecutor operationExecutor, Func<IDeviceDiscoveredEventArgs, bool> acceptDevicePredicate, Action<string, IDeviceDiscoveredEventArgs> deviceDetectedAction, IBluetoothAdapter bluetoothAdapter, IBluetoothScanCallback callback, IBle5In30ScanWindowLimitation scanWindowLimitation, ILoggerProvider loggerProvider);
		void StopScanning();

		event EventHandler<DeviceGattErrorEventArgs> GattErrorOccurred;
	}
}
