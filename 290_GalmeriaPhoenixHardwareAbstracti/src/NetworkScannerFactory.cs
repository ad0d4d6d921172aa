/*
 * Singleton factory that returns a new NetworkScanner on every Create call, so each address test
 * gets its own scanner and event subscriptions.
 */
using Gallavia.NetworkScanner;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    [Export(typeof(INetworkScannerFactory), IsSingleton = true)]
    public class NetworkScannerFactory : INetworkScannerFactory
    {
        [ImportingConstructor]
        public NetworkScannerFactory()
        {
        }

        public INetworkScanner Create()
        {
            return new NetworkScanner();
        }
    }
}
