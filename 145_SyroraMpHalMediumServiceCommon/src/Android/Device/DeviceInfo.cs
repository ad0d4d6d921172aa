/*
 * Tracks one BLE device's GATT connection and keeps two connection states: the real state of the
 * link and a virtual state that is reported to the current connection-state monitor. When delayed
 * disconnect is enabled, a non-forced disconnect only sets the virtual state to Disconnected and
 * leaves the GATT link open. A later Connect then restores the virtual state from the real one.
 * When a link comes up unbonded under delayed disconnect, a scheduled delay task tears down the
 * real link after the bond-release timeout, unless CancelBondedCleanup or Close cancels it first.
 * Each change of the virtual state is timestamped, pushed to the monitor and mirrored into the
 * device's Bluetooth-off flag.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.Schedule;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Syrora.MpHal.MediumService.Common.Android.Device
{
    public class DeviceInfo : IDeviceInfoMaxConnectionStategyData
    {
        /// <summary>
        /// Backing field for VirtualDeviceState; every write in this class goes through the
        /// property setter so that the monitor is notified.
        /// </summary>
        private BluetoothProfileState virtualDeviceState;
        private readonly IScheduledTaskFactory scheduledTaskFactory;
        private readonly ILogger logger;

        public IBluetoothGatt Gatt { get; private set; }
        public BluetoothGattStatus Status { get; set; }
        public IBleDevice BluetoothDevice { get; private set; }
        /// <summary>
        /// State of the actual GATT link; CleanUpConnection reads it to decide whether a disconnect
        /// is needed and then sets it to Disconnecting.
        /// </summary>
        public BluetoothProfileState RealDeviceState { get; set; }
        public bool IsBonded => BluetoothDevice.IsBonded;

        public BluetoothProfileState VirtualDeviceState
        {
            get => this.virtualDeviceState;
            set
            {
                // Setting the value the property already holds returns early, so no timestamp,
                // monitor callback or Bluetooth-off update happens.
                if (this.virtualDeviceState.Equals(value))
                {
                    return;
                }

                this.virtualDeviceState = value;
                this.VirtualDeviceStateLastActivity = DateTime.Now;
                this.CurrentVirtualConnectionStateMonitor?.OnVirtualConnectionStateChange(this.Gatt, this.BluetoothDevice, this.Status, this.virtualDeviceState);
                // Runs after the notification: the device's off flag is true only while the
                // virtual state is BluetoothOff, and any other state clears it.
                this.BluetoothDevice.IsBluetoothOff = this.virtualDeviceState == BluetoothProfileState.BluetoothOff;
            }
        }
        public bool HasBondedInThePast { get; set; }
        /// <summary>
        /// Pending delay task created by BondCleanup; cancelling it stops the automatic teardown.
        /// </summary>
        public IScheduledTask BondingCancellationToken { get; set; }
        public DateTime VirtualDeviceStateLastActivity { get; set; }
        /// <summary>
        /// Set to true by BondCleanup and back to false by CancelBondedCleanup, which
        /// CleanUpConnection and Close also call.
        /// </summary>
        public bool BondingCleanupInitiated { get; set; }
        public IVirtualConnectionStateMonitor CurrentVirtualConnectionStateMonitor { get; set; }
        /// <summary>
        /// Supplies DelayedDisconnect and BondReleaseTimeout, which is read in seconds.
        /// </summary>
        private DeviceConnectionParameters DeviceConnectionParameters { get; }

        /// <summary>
        /// Sets only Status; Gatt, BluetoothDevice, the logger and the connection parameters stay
        /// unset.
        /// </summary>
        public DeviceInfo()
        {
            this.Status = BluetoothGattStatus.None;
        }

        public DeviceInfo(IVirtualConnectionStateMonitor currentVirtualConnectionStateMonitor, IBleDevice device, IScheduledTaskFactory scheduledTaskFactory, ILoggerProvider loggerProvider, DeviceConnectionParameters deviceConnectionParameters, bool autoConnect = false)
        {
            this.scheduledTaskFactory = scheduledTaskFactory;
            // The logger is null when loggerProvider is null, which is why every log call uses ?..
            this.logger = loggerProvider?.GetLogger(this.GetType().ToString());

            this.DeviceConnectionParameters = deviceConnectionParameters;
            this.CurrentVirtualConnectionStateMonitor = currentVirtualConnectionStateMonitor;
            this.BluetoothDevice = device;

            // Opens the GATT connection at once; a null result marks both states Disconnected, and
            // any other result marks both Connected.
            this.Gatt = device.ConnectGatt(autoConnect);
            this.RealDeviceState = this.Gatt == null ? BluetoothProfileState.Disconnected : BluetoothProfileState.Connected;
            // The monitor and device must be assigned before this line, because the setter may
            // notify the monitor and writes BluetoothDevice.IsBluetoothOff.
            this.VirtualDeviceState = this.Gatt == null ? BluetoothProfileState.Disconnected : BluetoothProfileState.Connected;
            this.Status = BluetoothGattStatus.None;
        }

        /// <summary>
        /// forceExecute matters only when DelayedDisconnect is on; without it, every call
        /// disconnects the real link.
        /// </summary>
        internal void Disconnect(bool forceExecute)
        {
            if (this.DeviceConnectionParameters.DelayedDisconnect)
            {
                if (forceExecute == true)
                {
                    this.logger?.Debug(() => $"[DeviceInfo] Real disconnect on device {this.Gatt?.DeviceAddress}");
                    this.Gatt.Disconnect();
                }
                else
                {
                    this.logger?.Debug(() => $"[DeviceInfo] Fake disconnect on device {this.Gatt?.DeviceAddress}");
                    // The link stays up and RealDeviceState is untouched, so a later Connect can
                    // report Connected again without reconnecting.
                    this.VirtualDeviceState = BluetoothProfileState.Disconnected;
                }
            }
            else
            {
                this.logger?.Debug(() => $"[DeviceInfo] Real disconnect on device {this.Gatt?.DeviceAddress}");
                this.Gatt.Disconnect();
            }
        }

        /// <summary>
        /// Forces a real disconnect and closes the old GATT before opening a new one; this method
        /// changes neither RealDeviceState nor VirtualDeviceState.
        /// </summary>
        internal void Reconnect(bool autoConnect)
        {
            if (this.Gatt != null)
            {
                this.Disconnect(forceExecute: true);
                this.Gatt.Close();
            }
            this.Gatt = this.BluetoothDevice.ConnectGatt(autoConnect);
        }

        /// <summary>
        /// Replaces the monitor, logging an error if it differs from the current one. If the real
        /// link is Connected, it sets the virtual state to Connected and also notifies the new
        /// monitor directly. That explicit call means the monitor hears Connected even when the
        /// virtual state already was Connected and the setter returned early.
        /// </summary>
        internal void Connect(IVirtualConnectionStateMonitor connectionStateMonitor)
        {
            if (this.CurrentVirtualConnectionStateMonitor != connectionStateMonitor)
            {
                this.logger?.Error($"[DeviceInfo] Different instances.");
            }

            this.CurrentVirtualConnectionStateMonitor = connectionStateMonitor;
            if (this.RealDeviceState.Equals(BluetoothProfileState.Connected))
            {
                this.VirtualDeviceState = BluetoothProfileState.Connected;
                connectionStateMonitor.OnVirtualConnectionStateChange(this.Gatt, this.BluetoothDevice, this.Status, this.VirtualDeviceState);

            }
        }
        internal void OnConnectionStateChangeToConnected(BluetoothGattStatus status)
        {
            // Status is stored before the virtual state changes, so the setter's notification
            // carries this status.
            this.Status = status;
            this.VirtualDeviceState = BluetoothProfileState.Connected;
            this.RealDeviceState = BluetoothProfileState.Connected;

            //Otherwise we already knows that the device is bonded (if bonding is enabled).
            if (!this.BluetoothDevice.IsBonded && this.DeviceConnectionParameters.DelayedDisconnect)
            {
                this.BondCleanup();
            }
        }

        /// <summary>
        /// Cancels any earlier task before scheduling a new one, so at most one teardown is
        /// pending. Example: with BondReleaseTimeout 30, a call at t=0 and another at t=10 leave a
        /// single teardown at t=40.
        /// </summary>
        internal void BondCleanup()
        {
            this.BondingCleanupInitiated = true;
            this.BondingCancellationToken?.Cancel();
            this.BondingCancellationToken = this.scheduledTaskFactory.CreateDelayTask(
                TimeSpan.FromSeconds(this.DeviceConnectionParameters.BondReleaseTimeout), () =>
                {
                    this.CleanUpConnection();
                });
        }

        internal void CleanUpConnection()
        {
            this.logger?.Debug(() => $"[DeviceInfo] Beginning automatic disconnect of device" +
            $" since it was not bonded within timelimit: {this.DeviceConnectionParameters.BondReleaseTimeout}," +
            $" address: {this.Gatt?.DeviceAddress}");

            // Clears the flag and the token before acting on the link.
            this.CancelBondedCleanup();
            // Only a Connected or Connecting link is disconnected. In any other state nothing
            // happens, so a second call, which finds Disconnecting, does nothing.
            switch (this.RealDeviceState)
            {
                case BluetoothProfileState.Connected:
                case BluetoothProfileState.Connecting:
                    this.Gatt.Disconnect();
                    this.RealDeviceState = BluetoothProfileState.Disconnecting;
                    break;
            }
        }

        internal void CancelBondedCleanup()
        {
            this.BondingCleanupInitiated = false;
            this.BondingCancellationToken?.Cancel();
            this.BondingCancellationToken = null;
        }

        internal void Close(BluetoothProfileState bluetoothProfileState = BluetoothProfileState.Disconnected)
        {
            // The virtual state (Disconnected unless told otherwise) is set and reported before
            // the GATT is closed; Gatt stays assigned afterwards.
            this.VirtualDeviceState = bluetoothProfileState;
            this.CancelBondedCleanup();
            this.Gatt?.Close();
        }
    }
}
