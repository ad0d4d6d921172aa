// Stand-in for the second-generation Nibelung BLE SDK (NoahLink Wireless 2 programmer): no programmer is attached here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Nibelung2.Communication.Base.HCI;
using Nibelung2.Communication.Base.SMP;
using Nibelung2.Core;
using Nibelung2.Core.Domain;
using Nibelung2.CPD.Device;
using Nibelung2.CPD.Exceptions;
using Nibelung2.CPD.GATT;
using Nibelung2.Domain;
using Nibelung2.GATT.Domain;

namespace Nibelung2.Core
{
    public delegate Task AsyncEventHandler<in T>(object sender, T args, CancellationToken cancellationToken);
}

namespace Nibelung2.Core.Domain
{
    /// <summary>
    /// An ATT attribute handle (1..0xFFFF).
    /// </summary>
    public readonly struct AttributeHandle : IEquatable<AttributeHandle>, IComparable<AttributeHandle>
    {
        public AttributeHandle(ushort value)
        {
            Value = value;
        }

        public ushort Value { get; }

        public AttributeHandle AddOneHandle() => new AttributeHandle(checked((ushort)(Value + 1)));

        public int CompareTo(AttributeHandle other) => Value.CompareTo(other.Value);
        public bool Equals(AttributeHandle other) => Value == other.Value;
        public override bool Equals(object obj) => obj is AttributeHandle other && Equals(other);
        public override int GetHashCode() => Value;
        public override string ToString() => "0x" + Value.ToString("X4");

        public static bool operator ==(AttributeHandle left, AttributeHandle right) => left.Equals(right);
        public static bool operator !=(AttributeHandle left, AttributeHandle right) => !left.Equals(right);
        public static bool operator <(AttributeHandle left, AttributeHandle right) => left.Value < right.Value;
        public static bool operator >(AttributeHandle left, AttributeHandle right) => left.Value > right.Value;
        public static bool operator <=(AttributeHandle left, AttributeHandle right) => left.Value <= right.Value;
        public static bool operator >=(AttributeHandle left, AttributeHandle right) => left.Value >= right.Value;
    }

    /// <summary>
    /// A 6-byte Bluetooth device address without its address type.
    /// </summary>
    public class AddressWithoutType
    {
        private readonly byte[] addressBytes;

        public AddressWithoutType(byte[] addressBytes)
        {
            if (addressBytes == null || addressBytes.Length != 6)
            {
                throw new ArgumentException("A device address has 6 bytes.", nameof(addressBytes));
            }

            this.addressBytes = (byte[])addressBytes.Clone();
        }

        public string AddressBytesAsString()
        {
            var bytes = (byte[])addressBytes.Clone();
            Array.Reverse(bytes);
            return BitConverter.ToString(bytes).Replace('-', ':');
        }
    }
}

namespace Nibelung2.Domain
{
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
}

namespace Nibelung2.Domain.DataTypes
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

    public class DataTypeCollection : List<AdDataType>
    {
        public IEnumerable<T> GetByType<T>() where T : AdDataType => this.OfType<T>();

        public int? GetCompanyIdentifierCode() => this.OfType<CompanyIdentifierDataType>().FirstOrDefault()?.CompanyIdentifierCode;
    }
}

namespace Nibelung2.GATT
{
    /// <summary>
    /// GATT client defaults of the SDK.
    /// </summary>
    public static class GattConstants
    {
        public const int DefaultAttMtu = 23;
        public const int MaxAttMtu = 517;
    }
}

namespace Nibelung2.GATT.Domain
{
    public class Descriptor
    {
        public Descriptor(Uuid uuid, AttributeHandle handle)
        {
            Uuid = uuid;
            Handle = handle;
        }

        public Uuid Uuid { get; }
        public AttributeHandle Handle { get; }
    }

    public class DescriptorCollection : List<Descriptor>
    {
        public DescriptorCollection(IEnumerable<Descriptor> descriptors)
            : base(descriptors ?? Enumerable.Empty<Descriptor>())
        {
        }
    }

    public interface ICharacteristic
    {
        Uuid Uuid { get; }
        AttributeHandle Handle { get; }
        IService Service { get; }
        DescriptorCollection Descriptors { get; set; }
    }

    public interface IService
    {
        Uuid Uuid { get; }
        AttributeHandle StartHandle { get; }
        AttributeHandle ServiceEndHandle { get; }
        IEnumerable<ICharacteristic> Characteristics { get; }
    }

    public class ServiceCollection : List<IService>
    {
        public ServiceCollection(IEnumerable<IService> services)
            : base(services ?? Enumerable.Empty<IService>())
        {
        }
    }
}

namespace Nibelung2.Communication.Base.HCI
{
    public enum BleConnectionPolicy
    {
        OneConnection = 0,
        OneConnectionForActiveAndOneForSecondary = 1,
    }

    public enum LePrivacyMode
    {
        NetworkPrivacy = 0,
        DevicePrivacy = 1,
    }

    public class HciException : Exception
    {
        public HciException(string message, Exception inner = null) : base(message, inner) { }
    }

    public class HciCommandException : HciException
    {
        public HciCommandException(string message, Exception inner = null) : base(message, inner) { }
    }
}

namespace Nibelung2.Communication.Base.SMP
{
    public enum IoCapabilities
    {
        DISPLAY_ONLY = 0,
        DISPLAY_YES_NO = 1,
        KEYBOARD_ONLY = 2,
        NO_INPUT_NO_OUTPUT = 3,
        KEYBOARD_DISPLAY = 4,
    }
}

namespace Nibelung2.CPD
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

    public delegate Task UpdateProgressCallbackAsync(int percentage, int code, CancellationToken cancellationToken);

    public interface IFirmware
    {
        Task DoUpdateAsync(string updateFile, UpdateProgressCallbackAsync progressCallback, CancellationToken cancellationToken);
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
        Task<IDeviceInfo> DeviceInfoAsync(CancellationToken cancellationToken);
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
        Task SetLedsAsync(LedPattern left, LedPattern right, CancellationToken cancellationToken);
    }

    public interface ICPDevice : IDisposable
    {
        TimeSpan ConnectionTimeout { get; set; }
        IEnumeratedDevice EnumeratedDevice { get; }
        bool IsScanning { get; }

        event AsyncEventHandler<ScannedDeviceUpdateEventArgs> OnScannedDevicesUpdates;
        event AsyncEventHandler<USBDisconnectEventArgs> OnUSBDisconnect;

        Task<IDeviceInfo> DeviceInfoAsync();
        Task InitializeAsync(byte[] deviceIrk);
        Task SetConnectionPolicyAsync(BleConnectionPolicy policy, int secondaryConnections, float secondaryIntervalMs, CancellationToken cancellationToken);
        Task InitializeDORMELIAAsync(int intervalUs, int slots, int retries, int flags, CancellationToken cancellationToken);
        Task<ILed> GetLEDAsync();
        Task StartScanningAsync(bool once, bool activeScanning, TimeSpan period);
        Task StopScanningAsync();
        Task ClearResolvingListAsync();
        Task<IBleDevice> CreateBleDeviceAsync(DeviceIdentity deviceIdentity, CancellationToken cancellationToken);
    }

    /// <summary>
    /// Lists the programmers attached over USB. No programmer driver is present here, so the list
    /// is empty.
    /// </summary>
    public sealed class DeviceEnumerator : IDisposable
    {
        private bool disposed;

        public Task<IEnumerable<IEnumeratedDevice>> EnumerateDevicesAsync()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(nameof(DeviceEnumerator));
            }

            return Task.FromResult(Enumerable.Empty<IEnumeratedDevice>());
        }

        public void Dispose()
        {
            disposed = true;
        }
    }

    public static class FirmwareHelpers
    {
        /// <summary>
        /// The version of a programmer update file named "name.major.minor[.build].upd"; null when
        /// the file is missing or its name carries no version.
        /// </summary>
        public static Version VerifyGetUpdateVersion(string updateFile)
        {
            if (string.IsNullOrEmpty(updateFile) || !System.IO.File.Exists(updateFile)
                || !updateFile.EndsWith(".upd", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            var name = System.IO.Path.GetFileNameWithoutExtension(updateFile);
            var start = name.IndexOf('.');
            return start >= 0 && Version.TryParse(name.Substring(start + 1), out var version) ? version : null;
        }
    }

    public static class CPDevice
    {
        /// <summary>
        /// Opens the programmer of an enumerated device; without one the SDK reports that no
        /// NoahLink Wireless is found.
        /// </summary>
        public static Task<ICPDevice> CreateAsync(IEnumeratedDevice enumeratedDevice)
        {
            if (enumeratedDevice == null)
            {
                return Task.FromException<ICPDevice>(new NoNoahLINKWirelessFoundException("No NoahLink Wireless found."));
            }

            // A non-null device faults as well, here with UsbNotConnectedException, so this stub
            // never yields an ICPDevice for any input.
            return Task.FromException<ICPDevice>(new UsbNotConnectedException("The NoahLink Wireless is not connected."));
        }
    }
}

namespace Nibelung2.CPD.GATT
{
    public class GattValue
    {
        public GattValue(IEnumerable<byte> data)
        {
            Data = data?.ToArray();
        }

        public IReadOnlyList<byte> Data { get; }
    }
}

namespace Nibelung2.CPD.Device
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

    public class NotificationEventArgs : EventArgs
    {
        public NotificationEventArgs(ICharacteristic characteristic, IEnumerable<byte> value)
        {
            Characteristic = characteristic;
            Value = value?.ToArray() ?? Array.Empty<byte>();
        }

        public ICharacteristic Characteristic { get; }
        public IReadOnlyList<byte> Value { get; }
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

        /// <summary>
        /// A bond can be restored only with a complete identity resolving key.
        /// </summary>
        public bool CanBeUsedForBonding => IdentityResolvingKey != null && IdentityResolvingKey.Length == 16;
    }

    public class SecurityTestSettings
    {
        public IoCapabilities Capabilities { get; set; } = IoCapabilities.NO_INPUT_NO_OUTPUT;
    }

    public interface ISecurityManager
    {
        bool IsEncrypted { get; }
        DeviceIdentity DeviceIdentity { get; }
        SecurityTestSettings SecurityTestSettings { get; }
        bool UseSecureConnections { get; set; }
        Task<DeviceIdentity> PerformBondingAsync(LePrivacyMode privacyMode);
        Task RestoreBondAsync();
        Task<int> ResolveDeviceIdentityAsync(DeviceIdentity[] deviceIdentities);
        void ClearIdentity();
    }

    public interface IAdvertisingData
    {
        Nibelung2.Domain.DataTypes.DataTypeCollection DataTypes { get; }
    }

    public interface IAdvertisingDataStore
    {
        IAdvertisingData AdData { get; }
    }

    public interface IBleDevice : IDisposable
    {
        Nibelung2.CPD.ICPDevice CpDevice { get; }
        ISecurityManager SecurityManager { get; }
        string Address { get; }
        AddressWithoutType ActualAddress { get; }
        bool IsConnected { get; }
        IAdvertisingDataStore AdvertisingDataStore { get; }

        event AsyncEventHandler<DisconnectEventArgs> OnDisconnect;
        event AsyncEventHandler<NotificationEventArgs> OnNotification;

        Task<int> GetRSSIAsync();
        Task<string> DeviceNameAsync();
        Task<IEnumerable<IService>> DiscoverAllServicesAsync();
        Task<IService> DiscoverServiceAsync(Uuid uuid);
        Task<IEnumerable<Descriptor>> DiscoverAllDescriptorsAsync(ICharacteristic characteristic);
        Task UpdatePacketLengthAsync(int maxPduSize);
        Task ConnectAsync(double minConnectionIntervalMs, double maxConnectionIntervalMs, ushort latency, bool highPriority, ushort connectSupervisionTimeoutMs);
        Task DisconnectAsync();
        Task<int> NegotiateMTUAsync(int mtu);
        Task EnableNotificationsAsync(ICharacteristic characteristic);
        Task DisableNotificationsAsync(ICharacteristic characteristic);
        Task WriteValueWithoutResponseAsync(ICharacteristic characteristic, byte[] data);
        Task WriteValueAsync(ICharacteristic characteristic, byte[] data);
        Task<GattValue> ReadCharacteristicValueAsync(ICharacteristic characteristic);
        void ForgetServices();
    }
}

namespace Nibelung2.CPD.Exceptions
{
    public class CPDException : Exception
    {
        public CPDException(string message, Exception inner = null) : base(message, inner) { }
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

    public class NotConnectedException : CPDException
    {
        public NotConnectedException(string message, Exception inner = null) : base(message, inner) { }
    }

    public class NoNoahLINKWirelessFoundException : CPDException
    {
        public NoNoahLINKWirelessFoundException(string message, Exception inner = null) : base(message, inner) { }
    }
}

namespace Nibelung2.SMP.Exceptions
{
    public class SmpDeviceException : Exception
    {
        public SmpDeviceException(string message, Exception inner = null) : base(message, inner) { }
    }
}

namespace Nibelung2.ATT.Exceptions
{
    public class AttException : Exception
    {
        public AttException(string message, Exception inner = null) : base(message, inner) { }
    }
}

namespace Nibelung2.ATT.Exceptions.Response
{
    public class AttErrorResponseException : Nibelung2.ATT.Exceptions.AttException
    {
        public AttErrorResponseException(string errorMessage, byte errorCode, Exception inner = null)
            : base(errorMessage, inner)
        {
            ErrorMessage = errorMessage;
            ErrorCode = errorCode;
        }

        public string ErrorMessage { get; }
        public byte ErrorCode { get; }
    }
}
