// Stand-in for the first-generation Nibelung BLE SDK (NoahLink Wireless programmer, CPD library): no programmer is attached here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Nibelung.CPD.Device;
using Nibelung.CPD.Exceptions;
using Nibelung.CPD.GATT;
using Nibelung.Domain;

namespace Nibelung.CPD
{
    /// <summary>
    /// The programmer's indicator patterns: the connection states first, then the named
    /// patterns.
    /// </summary>
    public enum LedPattern
    {
        Connected,
        DataTransfer,
        FirmwareUpdate,
        Launched,
        LostConnection,
        None,
        NotConnected,
        NotLaunched,
        PowerOff,
        TestRunning,
        Pairing,
        Firmware,
        Success,
        Charging,
        Demo,
        NoPowerLed,
        Uv,
        Success2,
        Off,
        Chime,
    }

    public delegate void UpdateProgressCallback(int percentage, int code);

    public interface IFirmware
    {
        void DoUpdate(string updateFile, UpdateProgressCallback progressCallback);
        bool ShouldUpdateTo(string updateFile);
    }

    public interface IDeviceInfo
    {
        Version FirmwareVersionNumber { get; }
        string SerialNumber { get; }
        bool IsElectronicLabelAvailable { get; }
        IEnumerable<string> ElectronicLabel { get; }
        IFirmware Firmware { get; }
    }

    public interface IEnumeratedDevice
    {
        IDeviceInfo DeviceInfo { get; }
    }

    public class ScannedDeviceUpdateEventArgs : EventArgs
    {
        public ScannedDeviceUpdateEventArgs(IBleDevice bleDevice)
        {
            BleDevice = bleDevice;
        }

        public IBleDevice BleDevice { get; }
    }

    public interface ILed
    {
        void SetLeds(LedPattern left, LedPattern right);
    }

    /// <summary>
    /// Lists the programmers attached over USB. No programmer driver is present here, so the list
    /// is empty.
    /// </summary>
    public sealed class DeviceEnumerator : IDisposable
    {
        private bool disposed;

        public IEnumerable<IEnumeratedDevice> EnumerateDevices()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(nameof(DeviceEnumerator));
            }

            return Enumerable.Empty<IEnumeratedDevice>();
        }

        public void Dispose()
        {
            disposed = true;
        }
    }

    /// <summary>
    /// The programmer device. It can only be opened on an enumerated programmer; without one
    /// the SDK reports that no NoahLink Wireless is found.
    /// </summary>
    public class CPDevice : IDisposable
    {
        private readonly IEnumeratedDevice enumeratedDevice;

        public CPDevice(IEnumeratedDevice enumeratedDevice)
        {
            this.enumeratedDevice = enumeratedDevice ?? throw new NoNoahLINKWirelessFoundException("No NoahLink Wireless found.");
        }

        public TimeSpan ConnectionTimeout { get; set; }
        public IEnumeratedDevice EnumeratedDevice => enumeratedDevice;
        public IDeviceInfo DeviceInfo => enumeratedDevice.DeviceInfo;
        public bool IsScanning { get; private set; }

        public event EventHandler<ScannedDeviceUpdateEventArgs> OnScannedDevicesUpdates;
        public event EventHandler<USBDisconnectEventArgs> OnUSBDisconnect;

        /// <summary>
        /// Always throws UsbNotConnectedException here and ignores the key. GetLED, StartScanning
        /// and CreateBleDevice likewise throw and ignore their arguments, because no programmer is
        /// attached in this stub. With the SDK and an attached NoahLink Wireless, these calls act
        /// on the programmer instead of failing every time.
        /// </summary>
        public void Initialize(byte[] deviceIrk)
            => throw new UsbNotConnectedException("The NoahLink Wireless is not connected.");

        public ILed GetLED()
            => throw new UsbNotConnectedException("The NoahLink Wireless is not connected.");

        public void StartScanning(bool once, bool activeScanning, TimeSpan period)
            => throw new UsbNotConnectedException("The NoahLink Wireless is not connected.");

        /// <summary>
        /// This only clears the flag. Nothing here ever sets IsScanning to true, because
        /// StartScanning always throws, so there is never a scan to stop.
        /// </summary>
        public void StopScanning()
        {
            IsScanning = false;
        }

        public void ClearResolvingList()
        {
        }

        public IBleDevice CreateBleDevice(DeviceIdentity deviceIdentity)
            => throw new UsbNotConnectedException("The NoahLink Wireless is not connected.");

        public void Dispose()
        {
            IsScanning = false;
            OnScannedDevicesUpdates = null;
            OnUSBDisconnect = null;
        }
    }
}

namespace Nibelung.CPD.Device
{
    public enum UsbDisconnectReason
    {
        BusDisconnect,
        PowerSaveMode,
        BluetoothConnectRequest,
        OtaConnectRequest,
    }

    public class USBDisconnectEventArgs : EventArgs
    {
        public USBDisconnectEventArgs(UsbDisconnectReason reason)
        {
            Reason = reason;
        }

        public UsbDisconnectReason Reason { get; }
    }

    public class DisconnectEventArgs : EventArgs
    {
        public DisconnectEventArgs(byte reason, string reasonText, string deviceAddress)
        {
            Reason = reason;
            ReasonText = reasonText;
            DeviceAddress = deviceAddress;
        }

        public byte Reason { get; }
        public string ReasonText { get; }
        public string DeviceAddress { get; }
    }

    public interface ISecurityManager
    {
        bool IsEncrypted { get; }
        DeviceIdentity PerformBonding(string passcode);
        int ResolveDeviceIdentity(DeviceIdentity[] deviceIdentities);
        void ClearIdentity();
    }

    public interface IAdvertisingData
    {
        Nibelung.Domain.DataTypes.DataTypeCollection DataTypes { get; }
    }

    public interface IBleDevice : IDisposable
    {
        CPDevice CpDevice { get; }
        ISecurityManager SecurityManager { get; }
        string Address { get; }
        object ActualAddress { get; }
        string DeviceName { get; }
        bool IsConnected { get; }
        int RSSI { get; }
        IAdvertisingData AdData { get; }

        event EventHandler<DisconnectEventArgs> OnDisconnect;

        void Connect(int minConnectionIntervalInMilliseconds, int maxConnectionIntervalInMilliseconds, ushort latency, bool highPriority, ushort connectingSupervisionTimeoutInMilliseconds);
        void Disconnect();
        IService DiscoverService(Uuid uuid);
        ServiceCollection DiscoverServices();
        int NegotiateMTU();
        void UpdateConnectionParameters(int minConnectionIntervalInMilliseconds, int maxConnectionIntervalInMilliseconds, ushort latency, ushort connectionSupervisionTimeoutInMilliseconds);
        void ForgetServices();
    }
}

namespace Nibelung.CPD.GATT
{
    public class GattValue
    {
        public GattValue(IEnumerable<byte> data)
        {
            Data = data?.ToArray();
        }

        public IReadOnlyList<byte> Data { get; }
    }

    public class NotificationEventArgs : EventArgs
    {
        public NotificationEventArgs(IEnumerable<byte> value)
        {
            Value = value?.ToArray() ?? Array.Empty<byte>();
        }

        public IReadOnlyList<byte> Value { get; }
    }

    public interface ICharacteristic
    {
        Uuid Uuid { get; }
        GattValue ReadValue();
        void EnableNotification(Action<NotificationEventArgs> callback);
        void DisableNotification();
        Task WriteValueWithoutResponseAsync(byte[] value);
        Task WriteValueAsync(byte[] value);
    }

    public interface IService
    {
        Uuid Uuid { get; }
        IEnumerable<ICharacteristic> Characteristics { get; }
    }

    public class ServiceCollection : List<IService>
    {
        public ServiceCollection()
        {
        }

        public ServiceCollection(IEnumerable<IService> services)
            : base(services)
        {
        }
    }
}

namespace Nibelung.CPD.Exceptions
{
    public class CPDException : Exception
    {
        public CPDException(string message, Exception inner = null)
            : base(message, inner)
        {
        }
    }

    public class CPDTimeoutException : CPDException
    {
        public CPDTimeoutException(string message, Exception inner = null) : base(message, inner) { }
    }

    public class ConnectException : CPDException
    {
        public ConnectException(string message, Exception inner = null) : base(message, inner) { }
    }

    public class AlreadyConnectedException : CPDException
    {
        public AlreadyConnectedException(string message, Exception inner = null) : base(message, inner) { }
    }

    public class UsbNotConnectedException : CPDException
    {
        public UsbNotConnectedException(string message, Exception inner = null) : base(message, inner) { }
    }

    public class NoNoahLINKWirelessFoundException : CPDException
    {
        public NoNoahLINKWirelessFoundException(string message, Exception inner = null) : base(message, inner) { }
    }
}

namespace Nibelung.Domain
{
    /// <summary>
    /// A 128-bit Bluetooth UUID.
    /// </summary>
    public sealed class Uuid : IEquatable<Uuid>
    {
        private readonly Guid value;

        private Uuid(Guid value)
        {
            this.value = value;
        }

        public static Uuid Create(string uuid) => new Uuid(Guid.Parse(uuid));

        public string GetAsFullString() => value.ToString("D").ToUpperInvariant();

        public bool Equals(Uuid other) => other != null && other.value == value;
        public override bool Equals(object obj) => Equals(obj as Uuid);
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => GetAsFullString();
    }

    /// <summary>
    /// The bonding identity (address and identity resolving key) of an instrument.
    /// </summary>
    [DataContract]
    public class DeviceIdentity
    {
        public DeviceIdentity(string address, long addressValue, byte[] identityResolvingKey)
        {
            Address = address;
            AddressValue = addressValue;
            IdentityResolvingKey = identityResolvingKey;
        }

        [DataMember] public string Address { get; private set; }
        [DataMember] public long AddressValue { get; private set; }
        [DataMember] public byte[] IdentityResolvingKey { get; private set; }
    }
}

namespace Nibelung.Domain.DataTypes
{
    public abstract class AdDataType
    {
    }

    public class IncompleteUuid128DataType : AdDataType
    {
        public IncompleteUuid128DataType(string uuid)
        {
            Uuid = uuid;
        }

        public string Uuid { get; }
        public override string ToString() => Uuid;
    }

    public class CompanyIdentifierDataType : AdDataType
    {
        public CompanyIdentifierDataType(int companyIdentifierCode)
        {
            CompanyIdentifierCode = companyIdentifierCode;
        }

        public int CompanyIdentifierCode { get; }
    }

    /// <summary>
    /// The data types of an advertising packet.
    /// </summary>
    public class DataTypeCollection : List<AdDataType>
    {
        public IEnumerable<T> GetByType<T>() where T : AdDataType => this.OfType<T>();

        public int? GetCompanyIdentifierCode() => this.OfType<CompanyIdentifierDataType>().FirstOrDefault()?.CompanyIdentifierCode;
    }
}
