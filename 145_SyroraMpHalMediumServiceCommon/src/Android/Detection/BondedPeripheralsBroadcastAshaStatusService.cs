/*
 * Turns Bluetooth broadcast events into connect and disconnect callbacks for a set of device
 * addresses (ports) chosen by the caller. Hearing-aid (ASHA) connection changes are reported
 * directly. A plain ACL connection is reported only if no ASHA connect for that address arrives
 * within four seconds, which is tracked with a pending list and a scheduled timer.
 * connectedDevices suppresses repeats, so a monitored address is reported connected once and then
 * disconnected once. The receiver event handlers, the timer callback and the monitoring calls all
 * change the lists and the set under one shared lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.Detection
{
    /// <summary>
    /// Events start arriving as soon as the constructor subscribes, before any port is monitored.
    /// Filtering against portsToMonitor happens only when a notification is about to be sent, so
    /// pending delayed connects are recorded for any address.
    /// </summary>
    public class BondedPeripheralsBroadcastAshaStatusService : IBondedPeripheralsStatusService, IDisposable
    {
        private readonly ILogger logger;
        private readonly IBluetoothBroadcastReceiver bluetoothBroadcastReceiver;
        private IBleStateChangeCallback BleStateChangeCallback { get; set; }

        private readonly object locker = new object();

        // Devices connected based on ASHA status change. 
        private readonly List<string> connectedDevices = new List<string>();
        /// <summary>
        /// Addresses that had an ACL connect and are waiting for an ASHA connect or for the timer.
        /// An address still listed when the timer fires is reported connected.
        /// </summary>
        private readonly List<string> delayedConnections = new List<string>();
        /// <summary>
        /// A set, so adding the same port twice has no further effect.
        /// </summary>
        private readonly HashSet<string> portsToMonitor = new HashSet<string>();
        private bool disposed;
        /// <summary>
        /// Milliseconds (4 s) an ACL connect waits for an ASHA status before it is reported anyway.
        /// </summary>
        private const int DelayedConnectTimer = 4000;
        /// <summary>
        /// The internal setter lets the scheduling be replaced; by default a ScheduleTimer is used.
        /// </summary>
        internal IScheduleTimer ScheduleTimerLogic { get; set; } = new ScheduleTimer();

        public BondedPeripheralsBroadcastAshaStatusService(ILoggerProvider loggerProvider, IBluetoothBroadcastReceiver bluetoothBroadcastReceiver, IBleStateChangeCallback bleStateChangeCallback)
        {
            logger = loggerProvider?.GetLogger(GetType().ToString());
            this.bluetoothBroadcastReceiver = bluetoothBroadcastReceiver;
            BleStateChangeCallback = bleStateChangeCallback;
            // Dispose(true) removes these subscriptions; until then the receiver keeps calling
            // this instance.
            this.bluetoothBroadcastReceiver.OnConnectionStateChanged += BluetoothBroadcastReceiverOnConnectionStateChanged;
            this.bluetoothBroadcastReceiver.OnReceived += bluetoothBroadcastReceiverOnReceived;
        }

        public void StartMonitoringPorts(string[] ports)
        {
            logger?.Debug($"StartMonitoringPorts: {string.Join(",", ports)}", caller: nameof(StartMonitoringPorts));
            lock (locker)
            {
                // This only changes the set. A device that is already connected is not reported
                // until its next connect event.
                portsToMonitor.UnionWith(ports);
            }
        }

        public void StopMonitoringPorts(string[] ports)
        {
            logger?.Debug($"StopMonitoringPorts: {string.Join(",", ports)}", caller: nameof(StopMonitoringPorts));
            lock (locker)
            {
                // The port is not removed from connectedDevices, so if it is monitored again, a
                // disconnect event still produces a disconnect callback.
                portsToMonitor.RemoveWhere(p => ports.Contains(p));
            }
        }

        private void bluetoothBroadcastReceiverOnReceived(object sender, BluetoothBroadcastReceiverReceivedEventArgs e)
        {
            using (logger?.SetScopedContext(new LoggingScope(nameof(BondedPeripheralsBroadcastAshaStatusService) + "." + nameof(bluetoothBroadcastReceiverOnReceived), e.DeviceAddress)))
            {
                switch (e.Action)
                {
                    case BluetoothBroadcastReceiverReceivedAction.ActionStateChanged:
                        // When the adapter reaches STATE_ON, each monitored device that was
                        // reported connected gets a disconnect callback. The list is then emptied
                        // so that connects after the restart are reported again.
                        if (e.BluetoothAdapterState == BluetoothState.STATE_ON)
                        {
                            lock (locker)
                            {
                                logger?.Debug(() => $"Bluetooth state changed: {e.BluetoothAdapterState.Value}, clearing connected devices", caller: nameof(bluetoothBroadcastReceiverOnReceived));
                                foreach (var portToMonitor in portsToMonitor)
                                {
                                    HandleNewlyDisconnected(portToMonitor);
                                }
                                // Clearing also drops addresses that are no longer monitored,
                                // which HandleNewlyDisconnected would skip.
                                connectedDevices.Clear();
                            }
                        }
                        break;
                }
            }
        }

        private void BluetoothBroadcastReceiverOnConnectionStateChanged(object sender, BluetoothBroadcastConnectedStateEventArgs args)
        {
            lock (locker)
            {
                switch (args.EventState)
                {
                    // Only HaConnectionChanged is enough, based on targeted scenarios
                    case BluetoothBroadcastConnectedStateEventArgs.EventStates.HaConnectionChanged:
                        if (args.CurrentState == BluetoothBroadcastConnectedStateEventArgs.ConnectedState.Connected)
                        {
                            logger?.Debug("Peripheral stateChange " + args.DeviceAddress + ": ASHA Connected", caller: nameof(BluetoothBroadcastReceiverOnConnectionStateChanged));
                            // Removing the pending entry turns the later DelayedConnect into a
                            // no-op. An ACL connect followed by an ASHA connect within 4 s
                            // therefore gives exactly one connect callback.
                            if (delayedConnections.Contains(args.DeviceAddress))
                            {
                                delayedConnections.Remove(args.DeviceAddress);
                            }
                            HandleNewlyConnected(args.DeviceAddress);
                        }
                        else if (args.CurrentState == BluetoothBroadcastConnectedStateEventArgs.ConnectedState.DisConnected)
                        {
                            logger?.Debug("Peripheral stateChange " + args.DeviceAddress + ": ASHA Disconnected", caller: nameof(BluetoothBroadcastReceiverOnConnectionStateChanged));
                            // A pending delayed connect is left in place here, so a timer that
                            // fires afterwards can still report the device connected.
                            HandleNewlyDisconnected(args.DeviceAddress);
                        }
                        break;
                    // AclConnected is a hack, connection without ASHA status updated is signalled with delayed connect, targeted scenarios
                    case BluetoothBroadcastConnectedStateEventArgs.EventStates.AclConnected:
                        logger?.Debug("Peripheral stateChange " + args.DeviceAddress + ": Acl-Connected", caller: nameof(BluetoothBroadcastReceiverOnConnectionStateChanged));
                        StartDelayedConnectForConnectionsWithoutAsha(args.DeviceAddress);
                        break;
                    case BluetoothBroadcastConnectedStateEventArgs.EventStates.AclDisconnected:
                        logger?.Debug("Peripheral stateChange " + args.DeviceAddress + ": Acl-Disconnected", caller: nameof(BluetoothBroadcastReceiverOnConnectionStateChanged));
                        // Removing the pending entry cancels a delayed connect for a link that
                        // dropped inside the 4 s window. A disconnect is notified only if the
                        // device had been reported connected.
                        delayedConnections.Remove(args.DeviceAddress);
                        HandleNewlyDisconnected(args.DeviceAddress);
                        break;
                }
            }
        }

        private void StartDelayedConnectForConnectionsWithoutAsha(string deviceAddress)
        {
            // Add the deviceAddress to delayedConnections and start delayed connect timer. The pending connect is dropped if ASHA status changed is signalled
            // If the timer elapses without ASHA status being signalled then the connection is signalled as newly connected
            delayedConnections.Add(deviceAddress);
            // This is called with locker held. The delegate runs later and takes the lock again
            // inside DelayedConnect.
            ScheduleTimerLogic.Schedule(delegate { DelayedConnect(deviceAddress); }, DelayedConnectTimer);
        }

        private void DelayedConnect(string deviceAddress)
        {
            lock (locker)
            {
                // Example: an ACL connect arrives at t=0 with no ASHA event. At t=4000 ms the
                // address is still pending, so it is removed and reported connected.
                if (delayedConnections.Contains(deviceAddress))
                {
                    delayedConnections.Remove(deviceAddress);
                    logger?.Debug("Peripheral stateChange " + deviceAddress + ": Delayed Connected", caller: nameof(DelayedConnect));
                    HandleNewlyConnected(deviceAddress);
                }
            }
        }

        /// <summary>
        /// Callers hold locker, so the callback runs under the lock. Only monitored addresses that
        /// are not already in connectedDevices are reported, so repeated connect events give a
        /// single callback.
        /// </summary>
        private void HandleNewlyConnected(string deviceAddress)
        {
            // Notify by callback
            if (portsToMonitor.Contains(deviceAddress) && !connectedDevices.Contains(deviceAddress))
            {
                logger?.Debug("Notify stateChange " + deviceAddress + " Connected", caller: nameof(HandleNewlyConnected));
                BleStateChangeCallback?.BleDeviceConnected(deviceAddress, "");
                connectedDevices.Add(deviceAddress);
            }
        }

        /// <summary>
        /// Callers hold locker. A disconnect for an address never reported connected gives no
        /// callback, which keeps connect and disconnect notifications paired.
        /// </summary>
        private void HandleNewlyDisconnected(string deviceAddress)
        {
            // Notify by callback, only for monitored and connected devices
            if (portsToMonitor.Contains(deviceAddress) && connectedDevices.Contains(deviceAddress))
            {
                logger?.Debug("Notify stateChange " + deviceAddress + " Disconnected", caller: nameof(HandleNewlyDisconnected));
                BleStateChangeCallback?.BleDeviceDisconnected(deviceAddress, "");
                connectedDevices.Remove(deviceAddress);
            }
        }

        #region dispose
        protected virtual void Dispose(bool disposing)
        {
            // Later Dispose calls return here without doing anything.
            if (disposed) return;

            if (disposing)
            {
                logger?.Debug("Stopping Monitoring", caller: nameof(Dispose));
                bluetoothBroadcastReceiver.OnConnectionStateChanged -= BluetoothBroadcastReceiverOnConnectionStateChanged;
                bluetoothBroadcastReceiver.OnReceived -= bluetoothBroadcastReceiverOnReceived;
                // Pending timers are not stopped. With the list cleared, any timer that still
                // fires finds nothing and reports nothing.
                delayedConnections.Clear();
            }

            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion dispose
    }
}
