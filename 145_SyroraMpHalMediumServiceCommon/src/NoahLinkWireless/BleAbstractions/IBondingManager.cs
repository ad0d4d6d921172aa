/*
 * Holds bonded device identities, looked up by bonding address or by port. Initialize takes an app
 * id, an executable and a base directory. AddBondedDevice and RemoveBondedDevice change the set,
 * and UpdateDeviceIdentities refreshes it.
 */
namespace Syrora.MpHal.MediumService.Common.NoahLinkWireless.BleAbstractions;

public interface IBondingManager
{
    IEnumerable<IDeviceIdentity> DeviceIdentities { get; }
    IDeviceIdentity GetDeviceIdentity(long bondingAddress);
    bool IsPortBonded(string port);

    void Initialize(int appId, string executable, string baseDirectory);
    void AddBondedDevice(IDeviceIdentity deviceIdentity, IBleDeviceWrapper bleDevice, string cpDeviceSerialNumber);
    void RemoveBondedDevice(string address, Dictionary<string, long> resolvedIdentities);
    void UpdateDeviceIdentities(bool updateFile = false);
}
