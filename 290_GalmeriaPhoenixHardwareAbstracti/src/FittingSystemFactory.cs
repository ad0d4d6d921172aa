/*
 * Registers a singleton factory that passes the address, port and API key straight to
 * FittingSystem.getFittingSystem and returns its result.
 */
using System.Net;
using Gallavia.FittingSystem;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    [Export(typeof(IFittingSystemFactory), IsSingleton = true)]
    internal class FittingSystemFactory : IFittingSystemFactory
    {
        public IFittingSystem Create(IPAddress ipAddress, int port, string apiKey)
        {
            return FittingSystem.getFittingSystem(ipAddress, port, apiKey);
        }
    }
}
