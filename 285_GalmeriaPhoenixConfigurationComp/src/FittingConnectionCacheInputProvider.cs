/*
 * Reports a fixed connection cache size of 50 to the configuration library, exported as a shared
 * singleton.
 */
namespace Galmeria.Phoenix.Configuration.Composition;

using Syrora.MpConfig.Composition;
using Syrora.MpConfig.Core;

[Export(typeof(IConnectionCacheInputProvider), IsSingleton = true)]
public class FittingConnectionCacheInputProvider : IConnectionCacheInputProvider
{
    public int? CacheSize => 50;
}
