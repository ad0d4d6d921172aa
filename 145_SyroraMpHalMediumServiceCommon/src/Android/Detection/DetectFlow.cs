/*
 * Runs one BLE scan session. ScanAsync wires up the scan callback, fetches the scanner, posts a
 * StartScanningCommand to the operation executor and then waits on a TaskCompletionSource until
 * the session ends. StopScanning posts a StopScanningCommand and completes that task normally,
 * while a DetectionFailed event faults it so ScanAsync throws a MediumException. Each device is
 * recorded once per session in a concurrent dictionary, and only its first sighting reaches the
 * accept predicate and, if accepted, the detected action with the upper-cased address.
 */
#nullable enable annotations


using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands;
using Syrora.MpHal.MediumService.Common.Android.Utils;
using Syrora.MpHal.MediumService.Common.Bluetooth;

namespace Syrora.MpHal.MediumService.Common.Android.Detection
{
    public class DetectFlow : IDetectFlow
    {
        /// <summary>
        /// Starts with an empty handler, so the event is never null and can be raised without a
        /// null check.
        /// </summary>
        public event EventHandler<DeviceGattErrorEventArgs> GattErrorOccurred = (_, _) => { /* do nothing */ };

        private ConcurrentDictionary<IBleDevice, IDeviceDiscoveredEventArgs>? detectedDevices;
        private IBluetoothLEOperationExecutor? operationExecutor;
        private ILogger? logger;
        private Func<IDeviceDiscoveredEventArgs, bool>? acceptDevicePredicate;
        private Action<string, IDeviceDiscoveredEventArgs>? deviceDetectedAction;
        private IBluetoothLeScanner? scanner;
        private IBle5In30ScanWindowLimitation? scanWindowLimitation;
        private TaskCompletionSource<bool>? tcs;
        private IBluetoothScanCallback? callback;

        public async Task ScanAsync(IBluetoothLEOperationExecutor operationExecutor,
                                    Func<IDeviceDiscoveredEventArgs, bool> acceptDevicePredicate,
                                    Action<string, IDeviceDiscoveredEventArgs> deviceDetectedAction,
                                    IBluetoothAdapter bluetoothAdapter,
                                    IBluetoothScanCallback callback,
                                    IBle5In30ScanWindowLimitation scanWindowLimitation,
                                    ILoggerProvider? loggerProvider)
        {
            this.operationExecutor = operationExecutor;
            logger = loggerProvider?.GetLogger(GetType().ToString());
            this.acceptDevicePredicate = acceptDevicePredicate;
            this.deviceDetectedAction = deviceDetectedAction;
            this.scanWindowLimitation = scanWindowLimitation;

            // Detaches the callback from an earlier ScanAsync call on this instance so its events
            // are not handled twice.
            if (this.callback != null)
            {
                this.callback.DeviceDiscovered -= DeviceDiscoveredCallback;
                this.callback.DetectionFailed -= DetectionFailedCallback;
            }
            this.callback = callback;
            // RunContinuationsAsynchronously keeps the code after ScanAsync's await from running
            // inline on the thread that calls StopScanning or raises DetectionFailed.
            tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            callback.DeviceDiscovered += DeviceDiscoveredCallback;
            callback.DetectionFailed += DetectionFailedCallback;

            scanner = await bluetoothAdapter.GetBleScannerAsync().ConfigureAwait(false);
            // Without a scanner the task is faulted and awaited at once, so ScanAsync throws the
            // MediumException instead of waiting.
            if (scanner == null)
            {
                tcs.TrySetException(new MediumException(ErrorId.WindowsBluetoothLEUnavaliable, false, "Failed to start BLE scanner. Please, check that Bluetooth is enabled."));
                await tcs.Task.ConfigureAwait(false);
                return;
            }

            // A fresh dictionary per session, so devices seen in an earlier scan are reported
            // again.
            detectedDevices = new();

            logger?.Debug("Post Start Scanning command");

            StartScanningCommand startScanningCommand = new(scanner, bluetoothAdapter, this.scanWindowLimitation, false);

            operationExecutor.PostMessage(startScanningCommand);

            // Completes only when StopScanning sets a result or DetectionFailed sets an exception;
            // the first of the two wins.
            await tcs.Task.ConfigureAwait(false);
        }

        public void StopScanning()
        {
            try
            {
                logger?.Debug("Post Stop Scanning command");

                if (scanner != null)
                {
                    StopScanningCommand stopCommand = new StopScanningCommand(scanner);
                    operationExecutor?.PostMessage(stopCommand);
                }

                // TrySetResult does nothing if a detection failure already faulted the task.
                tcs?.TrySetResult(true);
            }
            finally
            {
                // Runs in finally so the handlers are detached even if posting the stop command
                // throws.
                if (callback != null)
                {
                    callback.DeviceDiscovered -= DeviceDiscoveredCallback;
                    callback.DetectionFailed -= DetectionFailedCallback;
                }
            }
        }

        private void DeviceDiscoveredCallback(object? sender, IDeviceDiscoveredEventArgs deviceData)
        {
            IDeviceDiscoveredEventArgs completeDeviceData = deviceData;
            IBleDevice device = deviceData.Device;
            // The upper-cased address is the port string passed to deviceDetectedAction.
            string uppercaseAlias = device.Address.ToUpperInvariant();

            // A repeat sighting only replaces the stored data and returns, so the predicate and
            // action run once per device per session.
            if (!detectedDevices!.TryAdd(device, deviceData))
            {
                detectedDevices[device] = deviceData;

                return;
            }

            using (logger?.SetScopedContext(new LoggingScope($"{nameof(DetectFlow)}.{nameof(DeviceDiscoveredCallback)}", uppercaseAlias)))
            {
                if (IsGalmeriaInstrument(completeDeviceData, uppercaseAlias))
                {
                    deviceDetectedAction?.Invoke(uppercaseAlias, completeDeviceData);
                }
            }
        }

        private bool IsGalmeriaInstrument(
            IDeviceDiscoveredEventArgs completeDeviceData,
            string port)
        {
            // The accept predicate alone decides, since the upper-cased address passed as port is
            // not null here.
            return
                port is not null &&
                acceptDevicePredicate!(completeDeviceData);
        }

        private void DetectionFailedCallback(object? sender, IDetectionFailedEventArgs errorCode)
        {
            // Faults the session task so the awaiting ScanAsync throws; it has no effect once the
            // task has completed.
            tcs!.TrySetException(new MediumException($"Detection failed with {nameof(errorCode)} = {errorCode}."));
        }
    }
}
