/*
 * Turns Bluetooth adapter broadcasts into availability reports for one Android Bluetooth medium.
 * StartBluetoothStatusMonitoring stores the callback handler and subscribes to the broadcast
 * receiver decorator. Each broadcast then builds a new ProgrammingMedium and passes it to that
 * handler. This goes on until StopBluetoothStatusMonitoring or Dispose unsubscribes.
 */
using System;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Bluetooth;

namespace Syrora.MpHal.MediumService.Android;

public sealed class AndroidBluetoothStatusEventHandler : IBluetoothStatusEventHandler
{
    private readonly ILogger logger;
    private readonly IBluetoothBroadcastReceiverDecorator bluetoothBroadcastReceiverDecorator;
    private IMediumAvailabilityCallbackHandler mediumAvailabilityCallbackHandler;

    public AndroidBluetoothStatusEventHandler(ILoggerProvider loggerProvider, IBluetoothBroadcastReceiverDecorator bluetoothBroadcastReceiverDecorator)
    {
        this.bluetoothBroadcastReceiverDecorator = bluetoothBroadcastReceiverDecorator;
        logger = loggerProvider?.GetLogger(GetType().ToString());
    }

    /// <inheritdoc/>
    public void StartBluetoothStatusMonitoring(IMediumAvailabilityCallbackHandler mediumAvailabilityCallbackHandler)
    {
        // Each call also adds one more subscription below, so a second Start without a Stop
        // reports every broadcast twice.
        this.mediumAvailabilityCallbackHandler = mediumAvailabilityCallbackHandler;
        bluetoothBroadcastReceiverDecorator.OnReceived += BroadcastReceiverOnReceived;

        logger?.Debug(() => $"Bluetooth state monitoring enabled");
    }

    private void BroadcastReceiverOnReceived(object sender, BluetoothBroadcastReceiverReceivedEventArgs e)
    {
        // Only the On state counts as available; every other adapter state, including transitional
        // ones, reports the medium as unavailable.
        var isBluetoothAvailable = e.BluetoothAdapterState == BluetoothState.On;
        var bluetoothMedium = new ProgrammingMedium
        {
            AvailabilityStatus = isBluetoothAvailable,
            Name = "Android",
            MediumType = "Bluetooth",
            SupportsWiredProgramming = false,
            SupportsWirelessProgramming = true
        };

        mediumAvailabilityCallbackHandler.AvailabilityChanged(bluetoothMedium);
        logger?.Debug(() => $"Medium: {bluetoothMedium.Name} Status: {e.BluetoothAdapterState}");
    }

    /// <inheritdoc/>
    public void StopBluetoothStatusMonitoring()
    {
        // Removing a handler that was never added does nothing, so Stop before Start, or Stop
        // followed by Dispose, has no further effect.
        bluetoothBroadcastReceiverDecorator.OnReceived -= BroadcastReceiverOnReceived;
        logger?.Debug(() => $"Bluetooth state monitoring disabled");
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        if (disposing)
        {
            StopBluetoothStatusMonitoring();
        }
    }
}
