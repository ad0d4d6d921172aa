/*
 * Per-state form of the network address test, with the same signature as the accessor.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    public interface INetworkScannerApiAccessorState
    {
        void TestNetworkAddressForDevice(string hostnameOrAddress);
    }
}
