/*
 * Tests whether a hostname or address points to a device.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    public interface INetworkScannerApiAccessor
    {
        void TestNetworkAddressForDevice(string hostnameOrAddress);
    }
}
