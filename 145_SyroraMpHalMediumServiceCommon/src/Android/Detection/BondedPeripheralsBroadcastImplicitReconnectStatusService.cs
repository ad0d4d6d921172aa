/*
 * Turns Bluetooth broadcast events into connected and disconnected notifications on an
 * IBleStateChangeCallback, reporting only addresses added through StartMonitoringPorts. An
 * HaConnectionChanged event reports a device at once, while an ACL connection only schedules a
 * report 4000 ms later, which is dropped if an HaConnectionChanged connect or an ACL disconnect
 * arrives first. connectedDevices remembers what has been reported, so a device gets one connected
 * notification until it disconnects, and a disconnected one only if it was reported connected. The
 * event handlers, the timer callback and the monitoring methods all share this state under one
 * lock.
 */
#nullable enable annotations

using System;
using System.Collections.Generic;
using System.Timers;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.Detection
{
    public class BondedPeripheralsBroadcastImplicitReconnectStatusService : IBondedPeripheralsStatusService, IDisposable
    {
        private readonly ILogger? logger;
        private readonly IBluetoothBroadcastReceiverDecorator bluetoothBroadcastReceiverDecorator;
        private bool disposed;

        private IBleStateChangeCallback BleStateChangeCallback { get; set; }

        /// <summary>
        /// Guards all three collections; the handlers and DelayedConnect take it, so
        /// BleStateChangeCallback is called while the lock is held.
        /// </summary>
        private readonly object locker = new();
        /// <summary>
        /// Addresses already reported connected; an address is added only after its connected
        /// notification has been sent.
        /// </summary>
        private readonly List<string> connectedDevices = new();
        /// <summary>
        /// Addresses waiting for a delayed connect; repeated ACL connects before the timer fires
        /// leave duplicates, which HandleNewlyConnected tolerates through its connectedDevices
        /// check.
        /// </summary>
        private readonly List<string> delayedConnections = new();
        private readonly HashSet<string> portsToMonitor = new();
        /// <summary>
        /// Defaults to ScheduleTimer, which fires the handler once; the setter lets another
        /// scheduler be supplied.
        /// </summary>
        internal IScheduleTimer ScheduleTimerLogic { get; set; } = new ScheduleTimer();
        /// <summary>
        /// Milliseconds between an ACL connect and its delayed connected report.
        /// </summary>
        private const int DelayedConnectTimer = 4000;

        public BondedPeripheralsBroadcastImplicitReconnectStatusService(ILoggerProvider? loggerProvider, IBluetoothBroadcastReceiverDecorator bluetoothBroadcastReceiverDecorator, IBleStateChangeCallback bleStateChangeCallback)
        {
            logger = loggerProvider?.GetLogger(GetType().ToString());

            this.bluetoothBroadcastReceiverDecorator = bluetoothBroadcastReceiverDecorator;
            BleStateChangeCallback = bleStateChangeCallback;

            // Both subscriptions are removed again in Dispose(bool).
            this.bluetoothBroadcastReceiverDecorator.OnConnectionStateChanged += BluetoothBroadcastReceiverOnConnectionStateChanged;

            this.bluetoothBroadcastReceiverDecorator.OnReceived += bluetoothBroadcastReceiverOnReceived;
        }

        public void StartMonitoringPorts(string[] ports)
        {
            logger?.Debug(() => "StartMonitoringPorts: " + string.Join(",", ports));

            lock (locker)
            {
                // Duplicates are ignored, and no notification is sent here: a device that is
                // already connected is reported only on its next connect event.
                portsToMonitor.UnionWith(ports);
            }
        }

        public void StopMonitoringPorts(string[] ports)
        {
            logger?.Debug(() => "StopMonitoringPorts: " + string.Join(",", ports));

            lock (locker)
            {
                // Matching entries in connectedDevices are left in place, so removed ports get no
                // disconnected notification.
                portsToMonitor.RemoveWhere(p => new HashSet<string>(ports).Contains(p));
            }
        }

        private void bluetoothBroadcastReceiverOnReceived(object? sender, BluetoothBroadcastReceiverReceivedEventArgs e)
        {
            using (logger?.SetScopedContext(new LoggingScope($"{nameof(BondedPeripheralsBroadcastImplicitReconnectStatusService)}.{(nameof(bluetoothBroadcastReceiverOnReceived))}", e.DeviceAddress)))
            {
                switch (e.Action)
                {
                    case BluetoothBroadcastReceiverReceivedAction.ActionStateChanged:
                        {
                            // Only the adapter turning Off is acted on; every other action and
                            // adapter state is ignored.
                            if (e.BluetoothAdapterState == BluetoothState.Off)
                            {
                                lock (locker)
                                {
                                    logger?.Debug(() => $"Bluetooth state changed: {e.BluetoothAdapterState.Value}, clearing connected devices");
                                    // Each monitored port is run through HandleNewlyDisconnected,
                                    // which notifies only ports that were in connectedDevices;
                                    // Clear then also drops any unmonitored entries.
                                    foreach (string p in portsToMonitor)
                                        HandleNewlyDisconnected(p);
                                    connectedDevices.Clear();
                                }
                            }
                            break;
                        }
                }
            }
        }


        private void BluetoothBroadcastReceiverOnConnectionStateChanged(object? sender, BluetoothBroadcastConnectedStateEventArgs args)
        {
            lock (locker)
            {
                switch (args.EventState)
                {
                    case BluetoothBroadcastConnectedStateEventArgs.EventStates.HaConnectionChanged:
                        // The literals match ConnectedState.Connected (2) and Disconnected (0);
                        // Connecting (1) and Disconnecting (3) fall through both branches and are
                        // ignored.
                        if (args.CurrentState == 2) // Connected
                        {
                            logger?.Debug(() => $"Peripheral stateChange {args.DeviceAddress}: Connected");
                            // Dropping the pending entry makes the later DelayedConnect for this
                            // address do nothing, so the device is reported once, right now.
                            if (delayedConnections.Contains(args.DeviceAddress))
                                delayedConnections.Remove(args.DeviceAddress);
                            HandleNewlyConnected(args.DeviceAddress);
                        }
                        else if (args.CurrentState == 0) // Disconnected
                        {
                            logger?.Debug(() => $"Peripheral stateChange {args.DeviceAddress}: Disconnected");
                            HandleNewlyDisconnected(args.DeviceAddress);
                        }

                        break;

                    case BluetoothBroadcastConnectedStateEventArgs.EventStates.AclConnected:
                        logger?.Debug(() => $"Peripheral stateChange {args.DeviceAddress}: Acl-Connected");


                        // An ACL link alone is not reported at once; it becomes a connected report
                        // only if no HaConnectionChanged connect arrives within the delay.
                        StartDelayedConnectForConnectionsWithoutAsha(args.DeviceAddress);
                        break;


                    case BluetoothBroadcastConnectedStateEventArgs.EventStates.AclDisconnected:
                        logger?.Debug(() => $"Peripheral stateChange {args.DeviceAddress}: Acl-Disconnected");
                        // RemoveAll clears every duplicate entry, so no pending timer for this
                        // address will report a connect.
                        delayedConnections.RemoveAll(a => a == args.DeviceAddress);
                        HandleNewlyDisconnected(args.DeviceAddress);
                        break;
                }
            }
        }

        private void StartDelayedConnectForConnectionsWithoutAsha(string deviceAddress)
        {
            delayedConnections.Add(deviceAddress);
            // The returned timer is not kept; the handler ignores sender and arguments and runs
            // later on a timer thread, so DelayedConnect takes the lock itself.
            ScheduleTimerLogic.Schedule((_, _) => DelayedConnect(deviceAddress), DelayedConnectTimer);
        }

        private void DelayedConnect(string deviceAddress)
        {
            lock (locker)
            {
                // The entry is gone if an HaConnectionChanged connect, an ACL disconnect or
                // Dispose came first; then the timer does nothing.
                if (delayedConnections.Contains(deviceAddress))
                {
                    delayedConnections.Remove(deviceAddress);
                    logger?.Debug(() => $"Peripheral stateChange {deviceAddress}: Delayed Connected");
                    HandleNewlyConnected(deviceAddress);
                }
            }
        }

        private void HandleNewlyConnected(string deviceAddress)
        {
            // Example: with "A" monitored and not yet connected, the first call notifies and
            // records "A"; a second call for "A" does nothing until "A" is disconnected.
            if (portsToMonitor.Contains(deviceAddress) && !connectedDevices.Contains(deviceAddress))
            {
                logger?.Debug(() => $"Notify stateChange {deviceAddress} Connected");
                BleStateChangeCallback?.BleDeviceConnected(deviceAddress, "");
                connectedDevices.Add(deviceAddress);
            }
        }

        private void HandleNewlyDisconnected(string deviceAddress)
        {
            // Removal happens before the monitored check, so unmonitored addresses are also
            // dropped from connectedDevices.
            bool wasConnected = connectedDevices.Remove(deviceAddress);
            if (portsToMonitor.Contains(deviceAddress) && wasConnected)
            {
                logger?.Debug(() => $"Notify stateChange {deviceAddress} Disconnected");
                BleStateChangeCallback?.BleDeviceDisconnected(deviceAddress, "");
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            // Managed cleanup runs only from Dispose(); the disposed flag makes repeated calls
            // return at once.
            if (disposing)
            {
                logger?.Debug(() => $"Stopping Monitoring");

                // Unsubscribe
                bluetoothBroadcastReceiverDecorator.OnConnectionStateChanged -= BluetoothBroadcastReceiverOnConnectionStateChanged;
                bluetoothBroadcastReceiverDecorator.OnReceived -= bluetoothBroadcastReceiverOnReceived;

                // Timers already scheduled keep running, but with the pending list empty their
                // DelayedConnect calls find nothing to report.
                delayedConnections.Clear();
            }

            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
