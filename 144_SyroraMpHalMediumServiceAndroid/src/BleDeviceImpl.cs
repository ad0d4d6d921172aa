/*
 * Wraps one Android BluetoothDevice as an IBleDevice. Connect and Reconnect hand the work to the
 * device connection service, passing this object. ConnectGatt opens the GATT link itself over LE
 * transport and counts each attempt. The object registers itself with its own GATT callback, so
 * connection-state changes come back as the GattConnectionStateChange event. Disposing deregisters
 * that handler and asks the owning factory to drop its cache entry for the address.
 */
using Android.App;
using Android.Bluetooth;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.Device;
using System;
using System.Collections.Generic;

namespace Syrora.MpHal.MediumService.Android;

internal sealed class BleDeviceImpl : IBleDevice, IBluetoothGattCallbackHandler
{
    private readonly ILogger logger;
    private readonly BluetoothDevice bluetoothDevice;
    private readonly BluetoothManager bluetoothManager;
    private readonly IBluetoothGattCallbackFactory bluetoothGattCallbackFactory;
    /// <summary>
    /// Created once per device and reused by every ConnectGatt call, so all GATT connections from
    /// this device report to the same callback.
    /// </summary>
    private readonly BluetoothGattCallbackImpl bluetoothGattCallback;
    private readonly IDeviceConnectionService deviceConnectionService;
    private readonly IVirtualConnectionStateMonitor virtualConnectionStateMonitor;
    private IBleDeviceOwner owner;
    private bool isBluetoothOff;

    /// <inheritdoc/> 
    public event EventHandler<BluetoothProfileState> GattConnectionStateChange;

    /// <summary>
    /// Incremented by every ConnectGatt call and never reset in this class.
    /// </summary>
    public int ConnectCount { get; private set; }

    public bool LastAutoConnect { get; private set; }

    public BleDeviceImpl(ILoggerProvider loggerProvider, BluetoothDevice bluetoothDevice, BluetoothManager bluetoothManager, IBluetoothGattCallbackFactory bluetoothGattCallbackFactory, IDeviceConnectionService deviceConnection, IVirtualConnectionStateMonitor virtualConnectionStateMonitor, IBleDeviceOwner owner)
    {
        logger = loggerProvider?.GetLogger(GetType().ToString());
        this.bluetoothDevice = bluetoothDevice ?? throw new ArgumentNullException(nameof(bluetoothDevice));
        this.bluetoothManager = bluetoothManager ?? throw new ArgumentNullException(nameof(bluetoothManager));
        this.bluetoothGattCallbackFactory = bluetoothGattCallbackFactory ?? throw new ArgumentNullException(nameof(bluetoothGattCallbackFactory));
        deviceConnectionService = deviceConnection;
        this.virtualConnectionStateMonitor = virtualConnectionStateMonitor;
        this.owner = owner;

        bluetoothGattCallback = this.bluetoothGattCallbackFactory.Create(this);
        // Without this registration OnConnectionStateChange would never run and
        // GattConnectionStateChange would never fire; Dispose undoes it.
        bluetoothGattCallback.AddCallbackHandler(this);

        logger?.Debug(() => $"Address: {this.bluetoothDevice.Address}, Name: {this.bluetoothDevice.Name}");
    }

    public string Address => bluetoothDevice.Address;

    public string Name => bluetoothDevice.Name;

    public bool IsConnected => IsConnectedInternal();

    public bool IsBonded => bluetoothDevice.BondState == Bond.Bonded;

    public bool IsBluetoothOff
    {
        get { return this.isBluetoothOff; }
        set { this.isBluetoothOff = value; }
    }

    /// <summary>
    /// Both the connection service and Android's GATT profile state must report connected. For
    /// example, a link the OS still shows as connected after the service has dropped it counts as
    /// not connected.
    /// </summary>
    private bool IsConnectedInternal()
    {
        var isConnectedInDeviceConnectionService = deviceConnectionService.IsConnected(Address);
        logger?.Debug(() => $"Port: {Address}. isConnectedInDeviceConnectionService: {isConnectedInDeviceConnectionService}");
        var isReportedConnectedByOs =
            bluetoothManager.GetConnectionState(bluetoothDevice, ProfileType.Gatt) == ProfileState.Connected;
        logger?.Debug(() => $"Port: {Address}. isReportedConnectedByOs:              {isReportedConnectedByOs}");

        return isConnectedInDeviceConnectionService && isReportedConnectedByOs;
    }

    public override bool Equals(object obj)
    {
        // Equality and the hash below depend only on the address, so two wrappers for the same
        // device compare equal.
        return obj is BleDeviceImpl impl && Address == impl.Address;
    }

    public bool CreateBond()
    {
        logger?.Debug(() => bluetoothDevice.BondState == Bond.Bonded ? "CreateBond is already bonded" : "calling bluetoothDevice.CreateBond()");
        // If the device is already bonded this returns true without a call; otherwise it returns
        // Android's CreateBond result, which tells whether bonding was started, not whether it
        // finished.
        return bluetoothDevice.BondState == Bond.Bonded || bluetoothDevice.CreateBond();
    }

    public override int GetHashCode()
    {
        return (-1984154133) + EqualityComparer<string>.Default.GetHashCode(Address);
    }

    public DeviceInfo Connect()
    {
        // Connect() is Connect(false): a direct connection, not an automatic one.
        return DoConnect(false);
    }

    public DeviceInfo Connect(bool autoConnect)
    {
        return DoConnect(autoConnect);
    }

    private DeviceInfo DoConnect(bool autoConnect)
    {
        return deviceConnectionService.Connect(virtualConnectionStateMonitor, this, autoConnect);
    }

    public void CancelConnect(string deviceAddress)
    {
        deviceConnectionService?.CancelConnect(deviceAddress);
    }

    public void Reconnect(bool autoConnect)
    {
        deviceConnectionService.Reconnect(Address, autoConnect);
    }

    /// <summary>
    /// Connect to GATT Server hosted by this device
    /// </summary>
    /// <param name="autoConnect">
    /// Whether to directly connect to the remote device (false) or to automatically connect as soon as the remote device becomes available (true)</param>
    /// <returns>Returns a GATT connection to the remote device.</returns>
    public IBluetoothGatt ConnectGatt(bool autoConnect)
    {
        LastAutoConnect = autoConnect;
        ++ConnectCount;
        logger?.Debug(() => $"Port: {Address}. AutoConnect: {autoConnect}");

        // BluetoothTransports.Le forces a Low Energy connection; the Android GATT object is
        // wrapped in BluetoothGattImpl, which shares this device's logger.
        return new BluetoothGattImpl(logger, bluetoothDevice.ConnectGatt(Application.Context, autoConnect, bluetoothGattCallback, BluetoothTransports.Le));
    }

    public void OnCharacteristicChanged(IGattConnection gatt, IGattCharacteristic characteristic, byte[] changedValue)
    {
    }

    public void OnCharacteristicRead(IGattConnection gatt, IGattCharacteristic characteristic, byte[] readValue, BluetoothGattStatus bluetoothGattStatus)
    {
    }

    public void OnCharacteristicWrite(IGattConnection gatt, IGattCharacteristic characteristic, BluetoothGattStatus bluetoothGattStatus)
    {
    }

    public void OnConnectionStateChange(IBluetoothGatt gatt, BluetoothGattStatus status, BluetoothProfileState newState)
    {
        // Only the new state is forwarded and the GATT status argument is dropped; this class
        // ignores the other callbacks.
        GattConnectionStateChange?.Invoke(this, newState);
    }

    public void OnDescriptorWrite(IGattConnection gatt, IBluetoothGattDescriptor descriptor, BluetoothGattStatus status)
    {
    }

    public void OnMtuChanged(IGattConnection gatt, int mtu, BluetoothGattStatus status)
    {
    }

    public void OnReadRemoteRssi(IGattConnection gatt, int rssi, BluetoothGattStatus status)
    {
    }

    public void OnServicesDiscovered(IGattConnection gatt, BluetoothGattStatus status)
    {
    }

    /// <summary>
    /// A second call finds owner null and skips the cache removal, but it still runs
    /// RemoveCallbackHandler.
    /// </summary>
    public void Dispose(bool disposing)
    {
        if (disposing)
        {
            try
            {
                if (Address != null)
                {
                    logger?.Debug(() => "Port: " + Address);
                    owner?.RemoveBleDevice(Address);
                }
            }
            finally
            {
                // Cleared even when the removal throws; in that case the exception propagates and
                // the handler stays registered.
                owner = null;
            }

            bluetoothGattCallback.RemoveCallbackHandler(this);
        }
    }

    /// <inheritdoc />
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
