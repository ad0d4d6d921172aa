/*
 * Forwards the cache size of a wrapped provider of the same interface, yielding null when that
 * provider is missing or reports no size.
 */
namespace Syrora.MpConfig.Core;


public class ConnectionCacheInputProvider : IConnectionCacheInputProvider
{
    private readonly IConnectionCacheInputProvider connectionCacheInputProvider;

    public ConnectionCacheInputProvider(IConnectionCacheInputProvider connectionCacheInputProvider) => this.connectionCacheInputProvider = connectionCacheInputProvider;

    public int? CacheSize => this.connectionCacheInputProvider?.CacheSize is { } value ? value : null;
}
