/*
 * Two serializable bonding identities, one per Nibelung library, each pairing that library's
 * identity with a port and the serial number of the programmer it was bonded on. Address and
 * AddressValue read through to the library identity. Create copies another identity of the same
 * class, keeping its library identity and setting a new port and serial number.
 */
using System.Runtime.Serialization;
using Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

namespace Syrora.MpHal.MediumService.Windows.NoahLinkWireless.NativeImpl
{
    /// <summary>
    /// Bonding identity of an instrument bonded through the first Nibelung library, with the port
    /// it was bound to and the programmer it was bonded on; persisted by the bonding manager.
    /// </summary>
    [DataContract]
    public class DeviceIdentityNativeImpl : IDeviceIdentity
    {
        public DeviceIdentityNativeImpl(global::Nibelung.Domain.DeviceIdentity deviceIdentity, string port = null, string cpDeviceSerialNumber = null)
        {
            DeviceIdentity = deviceIdentity;
            Port = port;
            CpDeviceSerialNumber = cpDeviceSerialNumber;
        }

        /// <summary>
        /// The private setter still lets DataContractSerializer restore the value on
        /// deserialization; the address members read only this property.
        /// </summary>
        [DataMember]
        public global::Nibelung.Domain.DeviceIdentity DeviceIdentity { get; private set; }

        /// <summary>
        /// Null when no library identity is set.
        /// </summary>
        public string Address => DeviceIdentity?.Address;

        [DataMember]
        public string Port { get; set; }

        /// <summary>
        /// Falls back to 0 when no library identity is set.
        /// </summary>
        public long AddressValue => DeviceIdentity?.AddressValue ?? 0;

        [DataMember]
        public string CpDeviceSerialNumber { get; private set; }

        /// <summary>
        /// Ignores the instance it is called on: the library identity comes from the argument,
        /// which must be a DeviceIdentityNativeImpl or the cast throws InvalidCastException. Only
        /// the port and the programmer serial number are replaced.
        /// </summary>
        public IDeviceIdentity Create(IDeviceIdentity deviceIdentity, string newPort, string cpDeviceSerialNumber)
            => new DeviceIdentityNativeImpl(((DeviceIdentityNativeImpl)deviceIdentity).DeviceIdentity, newPort, cpDeviceSerialNumber);
    }

    /// <summary>
    /// Bonding identity of an instrument bonded through the second Nibelung library.
    /// </summary>
    [DataContract]
    public class DeviceIdentityNativeCPD2Impl : IDeviceIdentity
    {
        /// <summary>
        /// Unlike the first-library class, the port has no default and must be given.
        /// </summary>
        public DeviceIdentityNativeCPD2Impl(global::Nibelung2.CPD.Device.DeviceIdentity deviceIdentity, string port, string cpDeviceSerialNumber = null)
        {
            DeviceIdentity = deviceIdentity;
            Port = port;
            CpDeviceSerialNumber = cpDeviceSerialNumber;
        }

        [DataMember]
        public global::Nibelung2.CPD.Device.DeviceIdentity DeviceIdentity { get; private set; }

        public string Address => DeviceIdentity?.Address;

        [DataMember]
        public string Port { get; set; }

        public long AddressValue => DeviceIdentity?.AddressValue ?? 0;

        [DataMember]
        public string CpDeviceSerialNumber { get; private set; }

        /// <summary>
        /// Same copy as the first-library Create; here the argument must be a
        /// DeviceIdentityNativeCPD2Impl.
        /// </summary>
        public IDeviceIdentity Create(IDeviceIdentity deviceIdentity, string newPort, string cpDeviceSerialNumber)
            => new DeviceIdentityNativeCPD2Impl(((DeviceIdentityNativeCPD2Impl)deviceIdentity).DeviceIdentity, newPort, cpDeviceSerialNumber);
    }
}
