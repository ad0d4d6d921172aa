/*
 * Wraps one Android BluetoothDevice as an IBleDevice and also acts as the GATT callback handler
 * for it. The constructor creates a callback object through the factory, passing itself, and
 * registers itself on that callback; Dispose unregisters it. Connect and Reconnect hand the work
 * to the device connection service together with the state monitor. ConnectGatt opens the actual
 * LE GATT link through that callback and records the call. Of the GATT callbacks, only connection
 * state changes are passed on, as the GattConnectionStateChange event; the rest are empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Android.App;
using Android.Bluetooth;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.Device;

namespace Syrora.MpHal.MediumService.Android
{
    internal sealed class BleDeviceImpl : IBleDevice, IBluetoothGattCallbackHandler
    {
        private readonly ILogger? logger;
        private readonly BluetoothDevice? bluetoothDevice;
        private readonly BluetoothManager? bluetoothManager;
        private readonly IBluetoothGattCallbackFactory bluetoothGattCallbackFactory;
        /// <summary>
        /// Created once in the constructor and shared by every GATT connection opened through
        /// ConnectGatt.
        /// </summary>
        private readonly BluetoothGattCallbackImpl? bluetoothGattCallback;
        private readonly IDeviceConnectionService deviceConnectionService;
        private readonly IVirtualConnectionStateMonitor virtualConnectionStateMonitor;

        public event EventHandler<BluetoothProfileState>? GattConnectionStateChange;

        /// <summary>
        /// Counts ConnectGatt calls over the object's lifetime; nothing in this class resets it.
        /// </summary>
        public int ConnectCount { get; private set; }

        public bool LastAutoConnect { get; private set; }

        public BleDeviceImpl(ILoggerProvider? loggerProvider, BluetoothDevice? bluetoothDevice, BluetoothManager? bluetoothManager, IBluetoothGattCallbackFactory bluetoothGattCallbackFactory, IDeviceConnectionService deviceConnection, IVirtualConnectionStateMonitor virtualConnectionStateMonitor)
        {
            logger = loggerProvider?.GetLogger(GetType().ToString());
            // Device, manager and callback factory must be non-null; the connection service and
            // state monitor are stored unchecked.
            this.bluetoothDevice = bluetoothDevice ?? throw new ArgumentNullException(nameof(bluetoothDevice));
            this.bluetoothManager = bluetoothManager ?? throw new ArgumentNullException(nameof(bluetoothManager));
            this.bluetoothGattCallbackFactory = bluetoothGattCallbackFactory ?? throw new ArgumentNullException(nameof(bluetoothGattCallbackFactory));
            deviceConnectionService = deviceConnection;
            this.virtualConnectionStateMonitor = virtualConnectionStateMonitor;

            this.bluetoothGattCallback = this.bluetoothGattCallbackFactory.Create(this);
            this.bluetoothGattCallback.AddCallbackHandler(this);
        }

        public string? Address => (bluetoothDevice != null) ? bluetoothDevice.Address : null;

        public string? Name => (bluetoothDevice != null) ? bluetoothDevice.Name : null;

        public bool IsConnected => IsConnectedInternal();

        public bool IsBonded => bluetoothDevice != null && bluetoothDevice.BondState == Bond.Bonded;

        private bool isBluetoothOff = false;
        public bool IsBluetoothOff { get => isBluetoothOff; set => isBluetoothOff = value; }

        private bool IsConnectedInternal()
        {
            var isConnectedInDeviceConnectionService = deviceConnectionService.IsConnected(Address);
            logger?.Debug(() => $"Port: {Address}. isConnectedInDeviceConnectionService: {isConnectedInDeviceConnectionService}");

            // Asks the OS for this device's GATT profile state; only ProfileState.Connected
            // counts.
            var isReportedConnectedByOs = bluetoothManager?.GetConnectionState(bluetoothDevice, ProfileType.Gatt) == ProfileState.Connected;
            logger?.Debug(() => $"Port: {Address}. isReportedConnectedByOs:              {isReportedConnectedByOs}");

            // Both sources must agree, so a link that only one of them reports as connected yields
            // false.
            return isConnectedInDeviceConnectionService == true && isReportedConnectedByOs == true;
        }

        public override bool Equals(object? obj)
        {
            // Equality and GetHashCode both use only Address, so two wrappers for the same address
            // match in hash-based collections, and two with a null Address are also equal.
            return obj is BleDeviceImpl impl &&
                   Address == impl.Address;
        }

        public bool CreateBond()
        {
            logger?.Debug(() => $"{(bluetoothDevice?.BondState == Bond.Bonded ? "CreateBond is already bonded" : $"calling bluetoothDevice.CreateBond()")}");
            // An already bonded device returns true without a new request; otherwise the result is
            // whether Android accepted the bonding request, not whether bonding finished.
            return bluetoothDevice != null && (bluetoothDevice.BondState == Bond.Bonded || bluetoothDevice.CreateBond());
        }

        public override int GetHashCode()
        {
            return -1984154133 + EqualityComparer<string?>.Default.GetHashCode(Address);
        }

        public DeviceInfo Connect()
        {
            return DoConnect();
        }

        public DeviceInfo Connect(bool autoConnect)
        {
            return DoConnect(autoConnect);
        }

        private DeviceInfo DoConnect(bool autoConnect = false)
        {
            // Passes this device to the connection service; the parameterless Connect uses
            // autoConnect false.
            return deviceConnectionService!.Connect(virtualConnectionStateMonitor, this, autoConnect: autoConnect);
        }

        public void CancelConnect(string deviceAddress)
        {
            // Cancels by the given address, which need not be this device's own.
            deviceConnectionService?.CancelConnect(deviceAddress);
        }

        public void Reconnect(bool autoConnect)
        {
            deviceConnectionService!.Reconnect(Address, autoConnect);
        }

        public IBluetoothGatt? ConnectGatt(bool autoConnect)
        {
            // Recorded before the connection attempt, so they reflect the latest request even if
            // ConnectGatt throws.
            LastAutoConnect = autoConnect;
            ConnectCount++;

            logger?.Debug(() => $"Port: {Address}. AutoConnect: {autoConnect}");

            // Forces the LE transport and routes events to the shared callback, which reaches
            // OnConnectionStateChange below; each call opens a new GATT client in a new
            // BluetoothGattImpl.
            return new BluetoothGattImpl(logger, bluetoothDevice?.ConnectGatt(Application.Context, autoConnect, bluetoothGattCallback, BluetoothTransports.Le));
        }

        [ExcludeFromCodeCoverage(Justification = "Android callback doing nothing")]
        public void OnCharacteristicChanged(IGattConnection gatt, IGattCharacteristic? characteristic, byte[]? changedValue)
        {
        }

        [ExcludeFromCodeCoverage(Justification = "Android callback doing nothing")]
        public void OnCharacteristicRead(IGattConnection gatt, IGattCharacteristic? characteristic, byte[]? readValue, BluetoothGattStatus bluetoothGattStatus)
        {
        }

        [ExcludeFromCodeCoverage(Justification = "Android callback doing nothing")]
        public void OnCharacteristicWrite(IGattConnection gatt, IGattCharacteristic characteristic, BluetoothGattStatus bluetoothGattStatus)
        {
        }

        public void OnConnectionStateChange(IBluetoothGatt gatt, BluetoothGattStatus status, BluetoothProfileState newState)
        {
            // The status argument is dropped; subscribers see only the new state, with this device
            // as sender.
            GattConnectionStateChange?.Invoke(this, newState);
        }

        [ExcludeFromCodeCoverage(Justification = "Android callback doing nothing")]
        public void OnDescriptorWrite(IGattConnection gatt, IBluetoothGattDescriptor? descriptor, BluetoothGattStatus status)
        {
        }

        [ExcludeFromCodeCoverage(Justification = "Android callback doing nothing")]
        public void OnMtuChanged(IGattConnection gatt, int mtu, BluetoothGattStatus status)
        {
        }

        [ExcludeFromCodeCoverage(Justification = "Android callback doing nothing")]
        public void OnReadRemoteRssi(IGattConnection gatt, int rssi, BluetoothGattStatus status)
        {
        }

        [ExcludeFromCodeCoverage(Justification = "Android callback doing nothing")]
        public void OnServicesDiscovered(IGattConnection gatt, BluetoothGattStatus status)
        {
        }

        [SuppressMessage("Minor Code Smell", "S2952:Classes should \"Dispose\" of members from the classes' own \"Dispose\" methods", Justification = "Reviewed. Suppression is OK here.")]
        public void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            // Unregisters from the callback so it no longer passes events here; the callback
            // object itself is not disposed.
            bluetoothGattCallback?.RemoveCallbackHandler(this);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
