/*
 * Supplies new network scanner instances, so callers never construct them directly.
 */
using Gallavia.NetworkScanner;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    public interface INetworkScannerFactory
    {
        INetworkScanner Create();
    }
}
