/*
 * Creates a fitting system client bound to an IP address, port and API key.
 */
using System.Net;
using Gallavia.FittingSystem;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    public interface IFittingSystemFactory
    {
        IFittingSystem Create(IPAddress ipAddress, int port, string apiKey);
    }
}
