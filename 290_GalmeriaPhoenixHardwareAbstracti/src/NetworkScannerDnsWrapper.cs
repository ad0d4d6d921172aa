/*
 * Wraps Dns.GetHostAddresses behind an injectable singleton for NetworkScannerApiAccessorState; a
 * literal IP comes back without a lookup, and a failed lookup throws.
 */
using System.Net;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    /// <summary>
    /// Provides methods for resolving Domain Name System (DNS) names.
    /// </summary>
    [Export(typeof(INetworkScannerDnsWrapper), IsSingleton = true)]
    public class NetworkScannerDnsWrapper : INetworkScannerDnsWrapper
    {
        [ImportingConstructor]
        public NetworkScannerDnsWrapper()
        {
        }

        public IPAddress[] GetHostAddresses(string hostnameOrAddress)
        {
            return Dns.GetHostAddresses(hostnameOrAddress);
        }
    }
}
