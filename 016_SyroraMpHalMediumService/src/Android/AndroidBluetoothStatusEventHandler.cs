/*
 * Turns Android Bluetooth adapter broadcasts into availability updates for one programming medium.
 * StartBluetoothStatusMonitoring stores the callback handler and subscribes to the receiver
 * decorator's OnReceived event. Each broadcast then builds a fresh ProgrammingMedium, marked
 * available only when the state is BluetoothState.On, and passes it to that handler.
 * StopBluetoothStatusMonitoring and Dispose unsubscribe again.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Bluetooth;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Syrora.MpHal.MediumService.Android
{
    /// <summary>
    /// Handles messages from the Receiver and call the corresponding receiver function in the manager class.
    /// </summary>
    public sealed class AndroidBluetoothStatusEventHandler : IBluetoothStatusEventHandler
    {
        private readonly ILogger? logger;
        private readonly IBluetoothBroadcastReceiverDecorator bluetoothBroadcastReceiverDecorator;

        /// <summary>
        /// Set only by StartBluetoothStatusMonitoring and kept after Stop, so a later Start
        /// replaces it.
        /// </summary>
        private IMediumAvailabilityCallbackHandler? mediumAvailabilityCallbackHandler;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="loggerProvider"><see cref="ILoggerProvider"/></param>
        /// <param name="bluetoothBroadcastReceiverDecorator"><see cref="IBluetoothBroadcastReceiverDecorator"/></param>
        public AndroidBluetoothStatusEventHandler(ILoggerProvider loggerProvider, IBluetoothBroadcastReceiverDecorator bluetoothBroadcastReceiverDecorator)
        {
            this.bluetoothBroadcastReceiverDecorator = bluetoothBroadcastReceiverDecorator;
            logger = loggerProvider?.GetLogger(GetType().ToString());
        }

        /// <inheritdoc/>
        public void StartBluetoothStatusMonitoring(IMediumAvailabilityCallbackHandler mediumAvailabilityCallbackHandler)
        {
            this.mediumAvailabilityCallbackHandler = mediumAvailabilityCallbackHandler;
            // Each call adds one subscription and each Stop removes one, so two Starts without a
            // Stop deliver every broadcast twice.
            bluetoothBroadcastReceiverDecorator.OnReceived += BroadcastReceiverOnReceived;
            logger?.Debug(() => FormattableString.Invariant($"Bluetooth state monitoring enabled"));
        }

        private void BroadcastReceiverOnReceived(object? sender, BluetoothBroadcastReceiverReceivedEventArgs e)
        {
            // Any adapter state other than On counts as unavailable.
            var isEnabled = e.BluetoothAdapterState == BluetoothState.On;
            var bluetoothMedium = new ProgrammingMedium() { AvailabilityStatus = isEnabled, Name = "Android", MediumType = "Bluetooth", SupportsWiredProgramming = false, SupportsWirelessProgramming = true };
            // The null-forgiving access holds because this handler is subscribed only after Start
            // has assigned the callback handler.
            mediumAvailabilityCallbackHandler!.AvailabilityChanged(bluetoothMedium);
            logger?.Debug(() => FormattableString.Invariant($"Medium: {bluetoothMedium.Name} Status: {e.BluetoothAdapterState}"));
        }

        /// <inheritdoc/>
        public void StopBluetoothStatusMonitoring()
        {
            bluetoothBroadcastReceiverDecorator.OnReceived -= BroadcastReceiverOnReceived;
            logger?.Debug(() => FormattableString.Invariant($"Bluetooth state monitoring disabled"));
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [SuppressMessage("Minor Code Smell", "S2952:Classes should \"Dispose\" of members from the classes' own \"Dispose\" methods", Justification = "No unmanaged resource to safe release")]
        private void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            // Disposing only unsubscribes from the broadcast receiver; the callback handler
            // reference is kept.
            StopBluetoothStatusMonitoring();
        }
    }
}
