using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.iOS.BleAbstractions;
using Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.EventHandlers;

namespace Syrora.MpHal.MediumService.Common.iOS
{
    /// <summary>
    /// This service is for internal use and not intended to be exposed for the API layer.
    /// Ports are represented as MAC address by strings.
    /// This class tracks the status of the connections that the bonded devices have
    /// with the device that runs this code.
    /// </summary>
    public class BondedPeripheralsStatusService : IDisposable
    {
        private readonly ILogger logger;
        private readonly ICentralManager centralManager;
        private IBleStateChangeCallback BleStateChangeCallback { get; set; }
        private readonly object toLock = new();

        private bool disposed;
        private List<string> monitoredPorts = new();
        private List<string> suspendedPorts = new();
        private readonly ConcurrentDictionary<string, IPeripheral> bleConnectedDevices = new();

        private readonly ConcurrentDictionary<string, IPeripheral> mfiConnectedDevices = new();

        public BondedPeripheralsStatusService(ILoggerProvider loggerProvider, ICentralManager centralManager,
            IBleStateChangeCallback bleStateChangeCallback)
        {
            logger = loggerProvider?.GetLogger(nameof(BondedPeripheralsStatusService));
            this.centralManager = centralManager;
            BleStateChangeCallback = bleStateChangeCallback;
            logger?.Debug(() => $"BondedPeripheralsStatusService created");
                
            // Handlers are attached in the constructor and detached only in Dispose. A null
            // centralManager throws here, while logger and callback may be null.
            centralManager.ConnectedPeripheral += CentralManagerOnConnectedPeripheral;
                centralManager.DisconnectedPeripheral += CentralManagerOnDisconnectedPeripheral;
                centralManager.ConnectionEventDidOccur += CentralManagerOnConnectionEventDidOccur;
                centralManager.UpdatedState += CentralManagerOnUpdatedState;
            
        }

        
        /// <summary>
        /// Caller (enumerate) can specify for which ports it doesn't want to receive callback
        /// about connected/disconnected events
        /// </summary>
        public void SuspendNotificationsBeforeDetection(string[] portsToSuspend)
        {
            logger?.Debug(() => $"Ports suspended: {String.Join(",", portsToSuspend ?? Array.Empty<string>())}");
            lock(toLock)
                suspendedPorts = portsToSuspend == null ? monitoredPorts.ToList() : suspendedPorts.Union(portsToSuspend).ToList();
        }
        
        /// <summary>
        /// Starts monitoring of BLE notification status for an array of targeted ports.
        /// </summary>
        public void StartBleReconnection(string[] ports)
        {
            logger?.Debug(() => $"Ports: {String.Join(",",ports)}");
            lock(toLock)
                monitoredPorts = monitoredPorts.Union(ports).ToList();
        }
        
        /// <summary>
        /// Callback that handles the situation when Bluetooth is switched
        /// on/off/resetting while device is connected/not connected. This is important because
        /// BleStateChangeCallback.BleDeviceDisconnected(...) must be invoked (if BLE went off) in order
        /// to properly set a port on the upper level to the CLOSED state.
        /// </summary>
        private void CentralManagerOnUpdatedState(object sender, UpdatedStateEventArgs e)
        {
            // Only Resetting and PoweredOff report anything. Other states, including power-on,
            // change nothing here.
            if (e.State is BleAbstractions.Enums.CentralManagerState.Resetting or BleAbstractions.Enums.CentralManagerState.PoweredOff)
            {
                List<IPeripheral> devicesToDisconnect = null;
                lock(toLock)
                    devicesToDisconnect = bleConnectedDevices.Values.ToList();
                foreach (var device in devicesToDisconnect)
                {
                    // The synthetic disconnect goes through the normal handler, so a device is
                    // reported once. A real disconnect arriving later finds nothing to remove and
                    // stays silent.
                    CentralManagerOnDisconnectedPeripheral(this, new PeripheralErrorEventArgs(device, new PeripheralError(PeripheralError.CBError.ConnectionFailed , "CentralManager Bluetooth off", ErrorDomain.CBError)));
                }
            }
        }
        
        private void CentralManagerOnConnectionEventDidOccur(object sender, ConnectionEventArgs e)
        {
            switch (e.ConnectionEvent)
            {
                case BleAbstractions.Enums.ConnectionEventType.PeerDisconnected:
                    logger?.Debug(() => $"{nameof(CentralManagerOnConnectionEventDidOccur)} Peer {e?.Peripheral?.Identifier} disconnected");
                    mfiConnectedDevices.TryRemove(e.Peripheral.Identifier, out _);
                    
                    break;
                case BleAbstractions.Enums.ConnectionEventType.Connected:
                    logger?.Debug(() => $"{nameof(CentralManagerOnConnectionEventDidOccur)} Peer {e?.Peripheral?.Identifier} connected");
                    // Only mfiConnectedDevices changes here; bleConnectedDevices changes only
                    // through the connected and disconnected handlers.
                    mfiConnectedDevices.TryAdd(e.Peripheral.Identifier, e.Peripheral);
                    centralManager.ConnectPeripheral(e?.Peripheral);
                    break;
                default:
                    // This is thrown from inside the event handler, so it reaches the code that
                    // raised the event.
                    throw new ArgumentOutOfRangeException($"Not supported value of {nameof(BleAbstractions.Enums.ConnectionEventType)} : {e.ConnectionEvent}");
            }
        }
        
        private bool IsPortNotified(string port)
        {
            lock (toLock)
            {
                // A port is reported only while it is both monitored and not suspended. Both lists
                // are read under the same lock that replaces them.
                return monitoredPorts.Contains(port) && !suspendedPorts.Contains(port);
            }
        }

        /// <summary>
        /// Callback that handles BLE 'disconnected' event
        /// </summary>
        private void CentralManagerOnDisconnectedPeripheral(object sender, PeripheralErrorEventArgs e)
        {
            logger?.Debug(() => $"{nameof(CentralManagerOnDisconnectedPeripheral)} {e.Peripheral.Identifier}, {e.Peripheral.Name}");
            // A disconnect for an identifier not held as connected, or a repeated one, gives no
            // callback.
            if (bleConnectedDevices.TryRemove(e.Peripheral.Identifier, out _))
            {
                if (IsPortNotified(e.Peripheral.Identifier))
                {
                    logger?.Debug(() => $"BleDeviceDisconnected {e.Peripheral.Identifier}, {e.Peripheral.Name}");
                    BleStateChangeCallback?.BleDeviceDisconnected(e?.Peripheral?.Identifier, e?.Peripheral?.Name);
                }
            }
        }
        
        /// <summary>
        /// Callback that handles BLE 'connected' event
        /// </summary>
        private void CentralManagerOnConnectedPeripheral(object sender, PeripheralEventArgs e)
        {
            logger?.Debug(() => $"{nameof(CentralManagerOnConnectedPeripheral)} {e.Peripheral.Identifier}, {e.Peripheral.Name}");
            
            // TryAdd returns true only when the identifier was not already present. So the
            // callback fires on a transition to connected, and a repeated connect event for the
            // same device is ignored.
            var previousStatusWasConnected = bleConnectedDevices.TryAdd(e.Peripheral.Identifier, e.Peripheral);
            if (previousStatusWasConnected)
            {
                
                if (IsPortNotified(e.Peripheral.Identifier))
                {
                    logger?.Debug(() => $"BleDeviceConnected {e.Peripheral.Identifier}, {e.Peripheral.Name}");
                    BleStateChangeCallback?.BleDeviceConnected(e.Peripheral.Identifier, e.Peripheral.Name);
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            { 
                return;
            }
            if (disposing)
            {
                logger?.Debug(() => $"Stop listening for BLE events");
                // remove event handlers
                centralManager.ConnectedPeripheral -= CentralManagerOnConnectedPeripheral;
                centralManager.DisconnectedPeripheral -= CentralManagerOnDisconnectedPeripheral;
                centralManager.ConnectionEventDidOccur -= CentralManagerOnConnectionEventDidOccur;
                centralManager.UpdatedState -= CentralManagerOnUpdatedState;

                bleConnectedDevices.Clear();
                mfiConnectedDevices.Clear();
                monitoredPorts.Clear();
                suspendedPorts.Clear();
                // After disposal the port lists are null, so the suspend, start and notification
                // checks must not run.
                monitoredPorts = null;
                suspendedPorts = null;
            }

            disposed = true;
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
