/*
 * Resolves a hostname or address to its IP addresses, so DNS lookup can be replaced.
 */
using System.Net;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    public interface INetworkScannerDnsWrapper
    {
        IPAddress[] GetHostAddresses(string hostnameOrAddress);
    }
}
