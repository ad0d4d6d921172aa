/*
 * Keeps a set of bonded device addresses connected by scheduling connect attempts, and reports
 * their ACL connects and disconnects to a callback. Starting to monitor a port, or the adapter
 * turning on, schedules an autoConnect attempt 500 ms later. An ACL disconnect schedules a direct
 * connect instead, and if that GATT attempt ends disconnected, an autoConnect attempt is scheduled
 * next. Each attempt that runs also arms a 12-hour refresh timer, which calls Reconnect(true) and
 * re-arms itself until an ACL connect, StopMonitoringPorts or Dispose stops it. The port set and
 * both timer dictionaries are guarded by one lock, taken by the event handlers, the timer
 * callbacks and the public methods.
 */
using Timer = System.Timers.Timer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.Detection
{
    public class BondedPeripheralsBroadcastAutoConnectStatusService : IBondedPeripheralsStatusService, IDisposable
    {
        private readonly ILogger logger;
        private readonly IBluetoothBroadcastReceiverDecorator bluetoothBroadcastReceiverDecorator;
        private readonly IBluetoothAdapter bluetoothAdapter;
        private IBleStateChangeCallback BleStateChangeCallback { get; set; }

        private readonly object locker = new object();

        private readonly HashSet<string> portsToMonitor = new HashSet<string>();
        /// <summary>
        /// One refresh timer per address. An entry exists from the moment a connect attempt runs
        /// until an ACL connect, StopMonitoringPorts or Dispose removes it.
        /// </summary>
        private readonly Dictionary<string, Timer> refreshTimers = new Dictionary<string, Timer>();
        /// <summary>
        /// Pending 500 ms connect timers by address. While an entry exists, no second attempt is
        /// scheduled for that address, until DelayedAutoConnect removes it.
        /// </summary>
        private readonly Dictionary<string, Timer> delayedConnectTimers = new Dictionary<string, Timer>();
        private bool disposed;
        internal IScheduleTimer ScheduleTimerLogic { get; set; } = new ScheduleTimer();
        private const int DelayedAutoConnectTimerMs = 500;
        /// <summary>
        /// 12 hours converts to 43,200,000 ms, which fits in the int delay passed to Schedule.
        /// </summary>
        private const int RefreshAutoConnectTimerHours = 12;

        public BondedPeripheralsBroadcastAutoConnectStatusService(ILoggerProvider loggerProvider, IBluetoothBroadcastReceiverDecorator bluetoothBroadcastReceiverDecorator, IBluetoothAdapter bluetoothAdapter, IBleStateChangeCallback bleStateChangeCallback)
        {
            logger = loggerProvider?.GetLogger(GetType().ToString());
            this.bluetoothBroadcastReceiverDecorator = bluetoothBroadcastReceiverDecorator;
            this.bluetoothAdapter = bluetoothAdapter;
            BleStateChangeCallback = bleStateChangeCallback;
            this.bluetoothBroadcastReceiverDecorator.OnConnectionStateChanged += bluetoothBroadcastReceiverOnConnectionStateChanged;
            this.bluetoothBroadcastReceiverDecorator.OnReceived += bluetoothBroadcastReceiverOnReceived;
        }

        public void StartMonitoringPorts(string[] ports)
        {
            logger?.Debug($"StartMonitoringPorts: {string.Join(",", ports)}", caller: nameof(StartMonitoringPorts));
            lock (locker)
            {
                portsToMonitor.UnionWith(ports);
                foreach (var port in ports)
                {
                    // Each port passed in gets an autoConnect attempt 500 ms later, even if it was
                    // already monitored, unless an attempt is already pending for it.
                    SetupAutoConnectOnDisconnected(port, true);
                }
            }
        }

        public void StopMonitoringPorts(string[] ports)
        {
            logger?.Debug($"StopMonitoringPorts: {string.Join(",", ports)}", caller: nameof(StopMonitoringPorts));
            lock (locker)
            {
                portsToMonitor.RemoveWhere(p => ports.Contains(p));
                foreach (var port in ports)
                {
                    // Only refresh timers are stopped here. A delayed connect that is already
                    // scheduled still runs.
                    StopAndRemoveRefreshTimer(port);
                }
            }
        }

        private void bluetoothBroadcastReceiverOnReceived(object sender, BluetoothBroadcastReceiverReceivedEventArgs e)
        {
            using (logger?.SetScopedContext(new LoggingScope(nameof(BondedPeripheralsBroadcastAutoConnectStatusService) + "." + nameof(bluetoothBroadcastReceiverOnReceived), e.DeviceAddress)))
            {
                switch (e.Action)
                {
                    case BluetoothBroadcastReceiverReceivedAction.ActionStateChanged:
                        // Reacts to STATE_TURNING_ON, scheduling autoConnect attempts for every
                        // monitored port as the adapter comes back.
                        if (e.BluetoothAdapterState == BluetoothState.STATE_TURNING_ON)
                        {
                            lock (locker)
                            {
                                logger?.Debug(() => $"Bluetooth stateChange: {e.BluetoothAdapterState.Value}, auto connect to bonded devices", caller: nameof(bluetoothBroadcastReceiverOnReceived));
                                foreach (var portToMonitor in portsToMonitor)
                                {
                                    SetupAutoConnectOnDisconnected(portToMonitor, true);
                                }
                            }
                        }
                        break;
                }
            }
        }

        private void bluetoothBroadcastReceiverOnConnectionStateChanged(object sender, BluetoothBroadcastConnectedStateEventArgs args)
        {
            lock (locker)
            {
                switch (args.EventState)
                {
                    case BluetoothBroadcastConnectedStateEventArgs.EventStates.AclConnected:
                        logger?.Debug("Peripheral stateChange " + args.DeviceAddress + ": Acl-Connected", caller: nameof(bluetoothBroadcastReceiverOnConnectionStateChanged));
                        if (portsToMonitor.Contains(args.DeviceAddress))
                        {
                            // Every ACL connect of a monitored address is reported; there is no
                            // list that filters out repeats.
                            HandleNewlyConnected(args.DeviceAddress);
                        }
                        break;
                    case BluetoothBroadcastConnectedStateEventArgs.EventStates.AclDisconnected:
                        logger?.Debug("Peripheral stateChange " + args.DeviceAddress + ": Acl-Disconnected", caller: nameof(bluetoothBroadcastReceiverOnConnectionStateChanged));
                        if (portsToMonitor.Contains(args.DeviceAddress))
                        {
                            // After a drop, a direct attempt (autoConnect false) is scheduled
                            // first. It is skipped if a connect timer is already pending for the
                            // address.
                            SetupAutoConnectOnDisconnected(args.DeviceAddress, false);
                            logger?.Debug("Notify stateChange " + args.DeviceAddress + " Disconnected", caller: nameof(bluetoothBroadcastReceiverOnConnectionStateChanged));
                            // The disconnect is reported each time for a monitored address, after
                            // the reconnect has been scheduled.
                            BleStateChangeCallback?.BleDeviceDisconnected(args.DeviceAddress, "");
                        }
                        break;
                }
            }
        }

        private void HandleNewlyConnected(string deviceAddress)
        {
            // A connected device no longer needs its periodic reconnect, so its refresh timer is
            // stopped before the callback.
            StopAndRemoveRefreshTimer(deviceAddress);
            logger?.Debug("Notify stateChange " + deviceAddress + " Connected", caller: nameof(HandleNewlyConnected));
            BleStateChangeCallback?.BleDeviceConnected(deviceAddress, "");
        }

        /// <summary>
        /// Does nothing for an address without a timer. A null timer is removed without being
        /// stopped.
        /// </summary>
        private void StopAndRemoveRefreshTimer(string deviceAddress)
        {
            if (refreshTimers.ContainsKey(deviceAddress))
            {
                refreshTimers[deviceAddress]?.Stop();
                refreshTimers.Remove(deviceAddress);
            }
        }

        private void SetupAutoConnectOnDisconnected(string deviceAddress, bool autoConnect)
        {
            // Every caller holds locker, so the lock stays held while this call blocks waiting for
            // the device lookup.
            var remoteDevice = bluetoothAdapter.GetRemoteDeviceAsync(deviceAddress).GetAwaiter().GetResult();
            if (remoteDevice != null)
            {
                // Example: an ACL disconnect schedules an attempt with autoConnect false. If the
                // adapter turns on within the next 500 ms, no second timer is created, and the
                // pending attempt keeps its false flag.
                if (!delayedConnectTimers.ContainsKey(deviceAddress))
                {
                    logger?.Debug($"Schedule auto connect delayed {remoteDevice.Address}, AutoConnect: {autoConnect}, Delay: {DelayedAutoConnectTimerMs}", caller: nameof(SetupAutoConnectOnDisconnected));
                    // The lambda captures remoteDevice and the flag. Storing the timer marks the
                    // address as pending.
                    var timer = ScheduleTimerLogic.Schedule((_, _) => DelayedAutoConnect(remoteDevice, autoConnect), DelayedAutoConnectTimerMs);
                    delayedConnectTimers.Add(deviceAddress, timer);
                }
            }
            else
            {
                // No timer is stored, so a later event for this address can try again.
                logger?.Warn(() => $"Unable to schedule delayed auto connect - remote device for address [{deviceAddress}] could not be created", nameof(SetupAutoConnectOnDisconnected));
            }
        }

        private void DelayedAutoConnect(IBleDevice device, bool autoConnect)
        {
            lock (locker)
            {
                // Replacing the refresh timer on every attempt that runs moves the next refresh to
                // 12 hours from now.
                StopAndRemoveRefreshTimer(device.Address);
                SetupRefreshTimer(device);
                // Removing the entry opens scheduling for this address again. A handler waiting on
                // locker can then schedule the next attempt once this call releases the lock.
                delayedConnectTimers.Remove(device.Address);
                logger?.Debug($"Execute auto connect {device.Address}, AutoConnect: {autoConnect}", caller: nameof(DelayedAutoConnect));
                // Only a direct attempt on a device that is not yet connected watches GATT state,
                // so a failed direct connect can be retried with autoConnect.
                if (!autoConnect && !device.IsConnected)
                {
                    logger?.Debug(() => "Attach to IBleDevice.GattConnectionStateChange: " + device.Address, caller: nameof(DelayedAutoConnect));
                    device.GattConnectionStateChange += Device_GattConnectionStateChange;
                }
                device.Connect(autoConnect);
            }
        }

        /// <summary>
        /// The device is taken from sender, so one handler serves every device it is attached to.
        /// </summary>
        private void Device_GattConnectionStateChange(object sender, BluetoothProfileState bluetoothProfileState)
        {
            var device = sender as IBleDevice;
            logger?.Debug(() => $"Device_GattConnectionStateChange {device.Address}, BluetoothProfileState: {bluetoothProfileState}", caller: nameof(Device_GattConnectionStateChange));
            // Both outcomes detach the handler, so it reacts only once to each direct attempt.
            if (bluetoothProfileState == BluetoothProfileState.Connected)
            {
                logger?.Debug(() => "Detach from IBleDevice.GattConnectionStateChange: " + device.Address, caller: nameof(Device_GattConnectionStateChange));
                device.GattConnectionStateChange -= Device_GattConnectionStateChange;
            }
            else if (bluetoothProfileState == BluetoothProfileState.Disconnected)
            {
                logger?.Debug(() => "Detach from IBleDevice.GattConnectionStateChange: " + device.Address, caller: nameof(Device_GattConnectionStateChange));
                device.GattConnectionStateChange -= Device_GattConnectionStateChange;
                logger?.Debug("Direct connect failed, try again with AutoConnect.", caller: nameof(Device_GattConnectionStateChange));
                // Runs on the device's event thread and takes the lock, because it changes
                // delayedConnectTimers.
                lock (locker)
                {
                    // The retry uses autoConnect true, so a failed retry does not attach this
                    // handler again.
                    SetupAutoConnectOnDisconnected(device.Address, true);
                }
            }
        }

        /// <summary>
        /// Callers stop and remove any existing refresh timer first, so an old timer is stopped
        /// before it is replaced.
        /// </summary>
        private void SetupRefreshTimer(IBleDevice device)
        {
            // The returned timer is kept in refreshTimers so that it can be stopped later.
            var timer = ScheduleTimerLogic.Schedule((_, _) => RefreshAutoConnect(device), (int) TimeSpan.FromHours(RefreshAutoConnectTimerHours).TotalMilliseconds);
            if (refreshTimers.ContainsKey(device.Address))
            {
                refreshTimers[device.Address] = timer;
            }
            else
            {
                refreshTimers.Add(device.Address, timer);
            }
        }

        private void RefreshAutoConnect(IBleDevice device)
        {
            lock (locker)
            {
                StopAndRemoveRefreshTimer(device.Address);
                logger?.Debug("Auto connect reconnect " + device.Address, caller: nameof(RefreshAutoConnect));
                // Runs every 12 hours while no ACL connect has stopped the timer. A new timer is
                // armed after each reconnect.
                device.Reconnect(true);
                SetupRefreshTimer(device);
            }
        }

        #region dispose
        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;

            if (disposing)
            {
                logger?.Debug("Stopping Monitoring", caller: nameof(Dispose));
                bluetoothBroadcastReceiverDecorator.OnConnectionStateChanged -= bluetoothBroadcastReceiverOnConnectionStateChanged;
                bluetoothBroadcastReceiverDecorator.OnReceived -= bluetoothBroadcastReceiverOnReceived;
                // Only addresses that have a refresh timer get the GATT handler detached. Each
                // lookup is in its own try/catch, so one failing address does not stop the loop.
                foreach (var refreshTimer in refreshTimers)
                {
                    refreshTimer.Value?.Stop();
                    try
                    {
                        var remoteDevice = bluetoothAdapter.GetRemoteDeviceAsync(refreshTimer.Key).GetAwaiter().GetResult();
                        if (remoteDevice != null)
                        {
                            logger?.Debug(() => "Detach from IBleDevice.GattConnectionStateChange: " + remoteDevice.Address, caller: nameof(Dispose));
                            remoteDevice.GattConnectionStateChange -= Device_GattConnectionStateChange;
                        }
                    }
                    catch (Exception e)
                    {
                        logger?.Debug("Exception for port: " + refreshTimer.Key + ": " + e.Message);
                    }
                }
                refreshTimers.Clear();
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
