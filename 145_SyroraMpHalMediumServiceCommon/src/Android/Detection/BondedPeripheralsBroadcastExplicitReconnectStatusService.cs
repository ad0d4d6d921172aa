/*
 * Keeps monitored Bluetooth LE peripherals reconnecting. Each port passed to StartMonitoringPorts
 * gets a connect attempt scheduled 500 ms later, and each executed attempt arms a 12-hour timer
 * that forces an autoConnect reconnect. Broadcast events drive the rest: when the adapter turns
 * on, autoConnect is rescheduled for every monitored port; an ACL disconnect schedules a direct
 * attempt and notifies the callback; an ACL connect drops the refresh timer and notifies. The GATT
 * state handler is attached around an attempt, and a direct attempt that ends Disconnected is
 * retried with autoConnect. portsToMonitor and the timers are changed under locker, while
 * pendingConnect keeps attempts still in Connecting so they can be cancelled.
 */
using Timer = System.Timers.Timer;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MediumService.Common.Android.Detection
{
    public class BondedPeripheralsBroadcastExplicitReconnectStatusService : IBondedPeripheralsStatusService, IDisposable
    {
        /// <summary>
        /// Every delayed-connect and refresh timer in this class is created through this scheduler.
        /// </summary>
        internal IScheduleTimer ScheduleTimerLogic { get; set; } = new ScheduleTimer();

        private readonly ILogger? logger;
        private readonly IBluetoothBroadcastReceiverDecorator bluetoothBroadcastReceiverDecorator;
        private readonly IBluetoothAdapter bluetoothAdapter;
        /// <summary>
        /// Holds, by device address, attempts whose RealDeviceState was Connecting when started.
        /// CancelConnect removes an entry and cancels it, while an ACL connect or a GATT
        /// Connected/Disconnected event only removes it.
        /// </summary>
        private readonly ConcurrentDictionary<string, Device.DeviceInfo> pendingConnect =
            new ConcurrentDictionary<string, Device.DeviceInfo>();
        /// <summary>
        /// Guards the plain HashSet portsToMonitor and serializes the broadcast handlers with timer
        /// callbacks, so scheduling decisions see a consistent set of ports and timers.
        /// </summary>
        private readonly object locker = new object();
        private readonly HashSet<string> portsToMonitor = new HashSet<string>();
        /// <summary>
        /// At most one 12-hour refresh timer per address. It is armed when an attempt executes and
        /// removed on ACL connect, stop or dispose.
        /// </summary>
        private readonly ConcurrentDictionary<string, Timer> refreshTimers = new ConcurrentDictionary<string, Timer>();
        /// <summary>
        /// A pending 500 ms timer for an address. While it is present, further schedule requests
        /// for that address are ignored, until DelayedAutoConnect removes it.
        /// </summary>
        private readonly ConcurrentDictionary<string, Timer> delayedConnectTimers = new ConcurrentDictionary<string, Timer>();

        private const int DelayedAutoConnectTimerMs = 500;
        /// <summary>
        /// Converted to 43,200,000 ms in SetupRefreshTimer, which fits in an int.
        /// </summary>
        private const int RefreshAutoConnectTimerHours = 12;
        bool disposed;

        private IBleStateChangeCallback? BleStateChangeCallback { get; set; }

        public BondedPeripheralsBroadcastExplicitReconnectStatusService(
            ILoggerProvider loggerProvider,
            IBluetoothBroadcastReceiverDecorator bluetoothBroadcastReceiverDecorator,
            IBluetoothAdapter bluetoothAdapter,
            IBleStateChangeCallback? bleStateChangeCallback)
        {
            // With a null provider the logger stays null. Every log call goes through ?. so
            // nothing else depends on it.
            logger = loggerProvider?.GetLogger(GetType().ToString())!;
            this.bluetoothBroadcastReceiverDecorator = bluetoothBroadcastReceiverDecorator;
            this.bluetoothAdapter = bluetoothAdapter;
            BleStateChangeCallback = bleStateChangeCallback;
            // Events can arrive before any port is monitored; they then do nothing because
            // portsToMonitor is empty. Dispose removes both handlers.
            this.bluetoothBroadcastReceiverDecorator.OnConnectionStateChanged += bluetoothBroadcastReceiverOnConnectionStateChanged!;
            this.bluetoothBroadcastReceiverDecorator.OnReceived += bluetoothBroadcastReceiverOnReceived!;
        }

        /// <summary>
        /// Adds the ports and schedules an autoConnect attempt for each. A port already in the set
        /// is simply rescheduled, unless a delayed timer is still pending for it, in which case
        /// that timer is kept.
        /// </summary>
        public void StartMonitoringPorts(string[] ports)
        {
            logger?.Debug(() => $"StartMonitoringPorts: {string.Join(",", ports)}");
            lock (locker)
            {
                portsToMonitor.UnionWith(ports);
                foreach (var port in ports)
                {
                    // SetupAutoConnectOnDisconnected blocks on the device lookup while locker is
                    // held.
                    SetupAutoConnectOnDisconnected(port, autoConnect: true);
                }
            }
        }

        /// <summary>
        /// Removes the ports, then for each one disposes its delayed and refresh timers and cancels
        /// a pending attempt. A port that was never monitored finds nothing to remove.
        /// </summary>
        public void StopMonitoringPorts(string[] ports)
        {
            logger?.Debug(() => $"StopMonitoringPorts: {string.Join(",", ports)}");
            lock (locker)
            {
                portsToMonitor.RemoveWhere(p => ports.Contains(p));
                foreach (var port in ports)
                {
                    StopAndRemoveDelayedConnectTimer(port);
                    StopAndRemoveRefreshTimer(port);
                    CancelConnect(port);
                }
            }
        }

        /// <summary>
        /// Only ActionStateChanged with the adapter state On is handled; every other action falls
        /// through the switch unchanged.
        /// </summary>
        private void bluetoothBroadcastReceiverOnReceived(object sender, BluetoothBroadcastReceiverReceivedEventArgs e)
        {
            using var _ = logger?.SetScopedContext(new LoggingScope(
                nameof(BondedPeripheralsBroadcastExplicitReconnectStatusService) + '.' + nameof(bluetoothBroadcastReceiverOnReceived), e.DeviceAddress));
            switch (e.Action)
            {
                case BluetoothBroadcastReceiverReceivedAction.ActionStateChanged when
                    e.BluetoothAdapterState.HasValue
                    && e.BluetoothAdapterState.Value == BluetoothState.On:
                    {
                        lock (locker)
                        {
                            logger?.Debug(() => $"Bluetooth stateChange: {e.BluetoothAdapterState.Value}, auto connect to bonded devices");
                            foreach (var port in portsToMonitor)
                            {
                                // Reschedules autoConnect for every monitored port after Bluetooth
                                // comes back on.
                                SetupAutoConnectOnDisconnected(port, autoConnect: true);
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Handles ACL link events under locker, so they cannot interleave with timer callbacks or
        /// Start/Stop calls.
        /// </summary>
        private void bluetoothBroadcastReceiverOnConnectionStateChanged(object sender,
            BluetoothBroadcastConnectedStateEventArgs args)
        {
            lock (locker)
            {
                switch (args.EventState)
                {
                    case BluetoothBroadcastConnectedStateEventArgs.EventStates.AclConnected:
                        // The pending entry is dropped for any address, monitored or not, because
                        // the link is up and there is no attempt left to cancel.
                        pendingConnect.TryRemove(args.DeviceAddress, out _);
                        logger?.Debug(() => $"Peripheral stateChange {args.DeviceAddress}: Acl-Connected");
                        if (portsToMonitor.Contains(args.DeviceAddress))
                        {
                            HandleNewlyConnected(args.DeviceAddress);
                        }
                        break;
                    case BluetoothBroadcastConnectedStateEventArgs.EventStates.AclDisconnected:
                        logger?.Debug(() => $"Peripheral stateChange {args.DeviceAddress}: Acl-Disconnected");
                        if (portsToMonitor.Contains(args.DeviceAddress))
                        {
                            // A disconnect first schedules a direct attempt (autoConnect false).
                            // If that attempt ends Disconnected, Device_GattConnectionStateChange
                            // retries it with autoConnect. The callback is told only after
                            // scheduling.
                            SetupAutoConnectOnDisconnected(args.DeviceAddress, autoConnect: false);
                            logger?.Debug(() => $"Notify stateChange {args.DeviceAddress} Disconnected");
                            BleStateChangeCallback?.BleDeviceDisconnected(args.DeviceAddress);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The link is up, so the periodic forced reconnect is stopped. The next executed attempt
        /// arms a new one.
        /// </summary>
        private void HandleNewlyConnected(string deviceAddress)
        {
            StopAndRemoveRefreshTimer(deviceAddress);
            logger?.Debug(() => $"Notify stateChange {deviceAddress} Connected");
            BleStateChangeCallback?.BleDeviceConnected(deviceAddress);
        }

        /// <summary>
        /// The timer is taken out of the map before it is stopped, so a repeated call for the same
        /// address finds nothing and does nothing.
        /// </summary>
        private void StopAndRemoveRefreshTimer(string deviceAddress)
        {
            if (refreshTimers.TryRemove(deviceAddress, out var refreshTimer))
            {
                refreshTimer?.Stop();
                refreshTimer?.Dispose();
            }
        }

        private void StopAndRemoveDelayedConnectTimer(string deviceAddress)
        {
            if (delayedConnectTimers.TryRemove(deviceAddress, out var delayedConnectTimer))
            {
                delayedConnectTimer?.Stop();
                delayedConnectTimer?.Dispose();
            }
        }

        /// <summary>
        /// Resolves the device by blocking on the async lookup. If a delayed timer already exists
        /// for the address, the request is dropped and the first autoConnect value wins. For
        /// example, an ACL disconnect schedules false; if the adapter-on event follows within 500
        /// ms, the attempt still runs with false. Otherwise any pending attempt is cancelled before
        /// the new timer is stored.
        /// </summary>
        private void SetupAutoConnectOnDisconnected(string deviceAddress, bool autoConnect)
        {
            var remoteDevice = bluetoothAdapter
                .GetRemoteDeviceAsync(deviceAddress)
                .GetAwaiter()
                .GetResult();

            if (remoteDevice is not null)
            {
                if (!delayedConnectTimers.ContainsKey(deviceAddress))
                {
                    CancelConnect(deviceAddress);

                    logger?.Debug(() =>
                        $"Schedule auto connect delayed {remoteDevice.Address}, AutoConnect: {autoConnect}, Delay: {DelayedAutoConnectTimerMs}");
                    var delayedConnectTimer = ScheduleTimerLogic.Schedule(
                        (_, _) => { DelayedAutoConnect(remoteDevice, autoConnect); }, DelayedAutoConnectTimerMs);
                    delayedConnectTimers.TryAdd(deviceAddress, delayedConnectTimer);
                }
            }
            else
            {
                // No timer is created and nothing retries later; the port is only scheduled again
                // by the next event or Start call.
                logger?.Warn(() => $"Unable to schedule delayed auto connect - remote device for address [{deviceAddress}] could not be created");
            }
        }

        /// <summary>
        /// Acts only when an attempt is pending for the address. Lookup exceptions are logged at
        /// debug and swallowed so that cancelling can still proceed. The device is cancelled only
        /// if it was still Connecting.
        /// </summary>
        private void CancelConnect(string deviceAddress)
        {
            if (pendingConnect.TryRemove(deviceAddress, out var deviceInfo))
            {
                try
                {
                    var remoteDevice = bluetoothAdapter
                        .GetRemoteDeviceAsync(deviceAddress)
                        .GetAwaiter()
                        .GetResult();
                    if (remoteDevice != null)
                    {
                        logger?.Debug(() =>
                            $"Detach from IBleDevice.GattConnectionStateChange: {remoteDevice.Address}");
                        remoteDevice.GattConnectionStateChange -= Device_GattConnectionStateChange!;
                    }
                }
                catch (Exception e)
                {
                    var ex = e;
                    logger?.Debug(() => $"Exception for port: {deviceAddress}. {ex.Message}");
                }
                if (deviceInfo?.RealDeviceState == BluetoothProfileState.Connecting)
                {
                    try
                    {
                        logger?.Debug(() => $"Port: {deviceAddress}. Cancel pending connect");
                        deviceInfo.BluetoothDevice?.CancelConnect(deviceAddress);
                    }
                    catch (Exception e)
                    {
                        var ex = e;
                        logger?.Debug(() => $"Port: {deviceAddress}. Cancel pending connect failed. Exception: {ex}");
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the timer thread under locker. It first re-arms the 12-hour refresh and removes
        /// its own delayed timer, so later requests can schedule again. It attaches the GATT
        /// handler before Connect so that state changes raised during the call are seen. The
        /// handler stays attached only when the result is Connecting and the attempt was not
        /// autoConnect.
        /// </summary>
        private void DelayedAutoConnect(IBleDevice device, bool autoConnect)
        {
            lock (locker)
            {
                StopAndRemoveRefreshTimer(device.Address);
                SetupRefreshTimer(device);

                StopAndRemoveDelayedConnectTimer(device.Address);

                logger?.Debug(() => $"Execute auto connect {device.Address}, AutoConnect: {autoConnect}");
                logger?.Debug(() =>
                    $"Attach to IBleDevice.GattConnectionStateChange: {device.Address}");
                device.GattConnectionStateChange += Device_GattConnectionStateChange!;
                var deviceInfo = Connect(device, autoConnect, out bool alreadyConnecting);
                logger?.Debug(
                    () =>
                        $"Port: {deviceInfo?.BluetoothDevice.Address}. VirtualDeviceState: {deviceInfo?.VirtualDeviceState}. RealDeviceState: {deviceInfo?.RealDeviceState}");
                if (deviceInfo?.RealDeviceState == BluetoothProfileState.Connecting)
                {
                    // AutoConnect attempts are not retried, so the handler is removed. Such an
                    // attempt is still added to pendingConnect so that it can be cancelled.
                    if (deviceInfo.BluetoothDevice.LastAutoConnect)
                    {
                        logger?.Debug(() =>
                            $"Detach from IBleDevice.GattConnectionStateChange: {device.Address}");
                        device.GattConnectionStateChange -= Device_GattConnectionStateChange!;
                    }

                    // Another caller's attempt is not recorded in pendingConnect, so CancelConnect
                    // will not cancel it.
                    if (alreadyConnecting)
                    {
                        logger?.Debug(() =>
                            $"Connection attempt was rejected, the current connection attempt is not ours: {deviceInfo?.BluetoothDevice.Address}");
                        return;
                    }

                    logger?.Debug(() => $"Pending connect for port: {deviceInfo?.BluetoothDevice.Address}");
                    pendingConnect.TryAdd(device.Address, deviceInfo!);
                }
                else
                {
                    logger?.Debug(() =>
                        $"Detach from IBleDevice.GattConnectionStateChange: {device.Address}");
                    // Not Connecting means the attempt has already settled, so there is no
                    // transition left to watch.
                    device.GattConnectionStateChange -= Device_GattConnectionStateChange!;
                }
            }
        }

        /// <summary>
        /// Decides whether Connect started a new attempt by comparing ConnectCount before and after
        /// the call. For example, 3 before and 3 after means it joined an existing attempt, so
        /// alreadyConnecting is true.
        /// </summary>
        private static Device.DeviceInfo? Connect(IBleDevice device, bool autoConnect, out bool alreadyConnecting)
        {
            var previousConnectCount = device.ConnectCount;
            var deviceInfo = device.Connect(autoConnect);
            alreadyConnecting = previousConnectCount == device.ConnectCount;
            return deviceInfo;
        }

        /// <summary>
        /// Connected and Disconnected both end tracking and detach the handler. Other states leave
        /// it attached and the pending entry in place.
        /// </summary>
        private void Device_GattConnectionStateChange(object sender, BluetoothProfileState bluetoothProfileState)
        {
            var device = sender as IBleDevice;
            logger?.Debug(() =>
                $"Device_GattConnectionStateChange {device.Address}, BluetoothProfileState: {bluetoothProfileState}");

            if (bluetoothProfileState == BluetoothProfileState.Connected)
            {
                pendingConnect.TryRemove(device.Address, out _);
                logger?.Debug(() =>
                    $"Detach from IBleDevice.GattConnectionStateChange: {device.Address}");
                device.GattConnectionStateChange -= Device_GattConnectionStateChange!;
            }
            else if (bluetoothProfileState == BluetoothProfileState.Disconnected)
            {
                pendingConnect.TryRemove(device.Address, out _);
                logger?.Debug(() =>
                    $"Detach from IBleDevice.GattConnectionStateChange: {device.Address}");
                device.GattConnectionStateChange -= Device_GattConnectionStateChange!;
                // Only a failed direct connect on a still-monitored port is retried; a failed
                // autoConnect is left to the system. portsToMonitor and the timers are used under
                // locker.
                lock (locker)
                {
                    if (!device.LastAutoConnect && portsToMonitor.Contains(device.Address))
                    {
                        logger?.Debug("Direct connect failed, try again with AutoConnect.");
                        SetupAutoConnectOnDisconnected(device.Address, autoConnect: true);
                    }
                }
            }
        }

        /// <summary>
        /// AddOrUpdate stops and disposes any timer already stored for the address, so each address
        /// keeps at most one refresh timer.
        /// </summary>
        private void SetupRefreshTimer(IBleDevice device)
        {
            var refreshAutoConnectTimer =
                ScheduleTimerLogic.Schedule((_, _) => { RefreshAutoConnect(device); },
                    (int)TimeSpan.FromHours(RefreshAutoConnectTimerHours).TotalMilliseconds);
            refreshTimers.AddOrUpdate(device.Address, refreshAutoConnectTimer, (k, v) =>
            {
                v?.Stop();
                v?.Dispose();
                return refreshAutoConnectTimer;
            });
        }

        /// <summary>
        /// Each firing forces an autoConnect reconnect and arms a fresh 12-hour timer. It therefore
        /// repeats until an ACL connect, Stop or Dispose removes it.
        /// </summary>
        private void RefreshAutoConnect(IBleDevice device)
        {
            lock (locker)
            {
                StopAndRemoveRefreshTimer(device.Address);
                logger?.Debug(() => $"Auto connect reconnect {device.Address}");
                device.Reconnect(autoConnect: true);
                SetupRefreshTimer(device);
            }
        }

        /// <summary>
        /// A second call returns at once. The broadcast handlers are removed first so no event can
        /// schedule new work while timers are being torn down.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }
            if (disposing)
            {
                logger?.Debug("Stopping Monitoring");
                bluetoothBroadcastReceiverDecorator.OnConnectionStateChanged -= bluetoothBroadcastReceiverOnConnectionStateChanged!;
                bluetoothBroadcastReceiverDecorator.OnReceived -= bluetoothBroadcastReceiverOnReceived!;

                // Only devices that have a refresh timer get the GATT handler detached here. A
                // lookup failure is logged and the loop goes on.
                foreach (var refreshTimer in this.refreshTimers)
                {
                    refreshTimer.Value?.Stop();
                    refreshTimer.Value?.Dispose();
                    try
                    {
                        var remoteDevice = bluetoothAdapter
                            .GetRemoteDeviceAsync(refreshTimer.Key)
                            .GetAwaiter()
                            .GetResult();
                        if (remoteDevice != null)
                        {
                            logger?.Debug(() => $"Detach from IBleDevice.GattConnectionStateChange: {remoteDevice.Address}");
                            remoteDevice.GattConnectionStateChange -= Device_GattConnectionStateChange!;
                        }
                    }
                    catch (Exception ex)
                    {
                        logger?.Debug(() => $"Exception for port: {refreshTimer.Key}. {ex.Message}");
                    }
                }
                refreshTimers.Clear();

                foreach (var delayedConnectTimer in this.delayedConnectTimers)
                {
                    delayedConnectTimer.Value?.Stop();
                    delayedConnectTimer.Value?.Dispose();
                }
                delayedConnectTimers.Clear();

                // Takes a fixed copy of the keys, because CancelConnect removes entries from
                // pendingConnect during the loop.
                var pendingKeys = pendingConnect.Keys.ToArray();
                foreach (var key in pendingKeys)
                {
                    CancelConnect(key);
                }
            }
            // Set even when disposing is false, in which case nothing is released.
            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
