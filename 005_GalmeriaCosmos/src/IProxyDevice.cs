/*
 * Lets a wrapper device hand back the ICosmosDevice that it proxies.
 */
namespace Galmeria.Cosmos
{
    public interface IProxyDevice
    {
        ICosmosDevice GetProxiedDevice();
    }
}
