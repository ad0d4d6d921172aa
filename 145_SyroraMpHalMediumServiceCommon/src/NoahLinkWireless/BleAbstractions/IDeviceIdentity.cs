/*
 * A bonded device's address, port and serial number. Create builds a copy of another identity with
 * a new port and serial number.
 */
namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

public interface IDeviceIdentity
{
    string Address { get; }
    string Port { get; set; }
    long AddressValue { get; } // variant bonding address
    IDeviceIdentity Create(IDeviceIdentity deviceIdentity, string newPort, string cpDeviceSerialNumber);
    string CpDeviceSerialNumber { get; }
}
