/*
 * Exposes the address test as a singleton service that keeps no state between tests. Each call to
 * TestNetworkAddressForDevice builds a fresh NetworkScannerApiAccessorState with a new scanner
 * from the factory. The outcome of a test is not returned; it comes back through the shared device
 * callback when that state's scanner raises its events.
 */
using System;
using Gallavia.Common;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    [Export(typeof(INetworkScannerApiAccessor), IsSingleton = true)]
    public class NetworkScannerApiAccessor : INetworkScannerApiAccessor
    {
        readonly IDeviceCallback deviceCallback;
        readonly Lazy<ILogging<NetworkScannerApiAccessor>> logging;
        readonly INetworkScannerDnsWrapper dnsWrapper;
        readonly INetworkScannerFactory networkScannerFactory;

        [ImportingConstructor]
        public NetworkScannerApiAccessor(
            IDeviceCallback deviceCallback,
            INetworkScannerFactory networkScannerFactory,
            INetworkScannerDnsWrapper dnsWrapper,
            [Instance(IsOptional = true)] Lazy<ILogging<NetworkScannerApiAccessor>> logging = null)
        {
            this.deviceCallback = deviceCallback;
            this.networkScannerFactory = networkScannerFactory;
            this.dnsWrapper = dnsWrapper;
            this.logging = logging;
        }

        public void TestNetworkAddressForDevice(string hostnameOrAddress)
        {
            // The logger is optional; when none was injected, the state gets a null logger.
            new NetworkScannerApiAccessorState(deviceCallback, networkScannerFactory.Create(), dnsWrapper, logging?.Value.CreateLogger<NetworkScannerApiAccessorState>()).TestNetworkAddressForDevice(hostnameOrAddress);
        }
    }
}
