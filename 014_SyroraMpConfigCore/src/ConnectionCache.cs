/*
 * Hands out one shared connection state per database name. Each state is created on demand and
 * kept in a size-limited least-recently-used map. Artifact ids are reduced to their database name
 * first, so every artifact of one database reuses one connection. When an insertion evicts an
 * entry that is still inside an open transaction scope, that entry is parked in a side map, where
 * lookups still find it, and it is disposed only when its scope closes. Any other evicted entry is
 * disposed at once. All lookups and insertions run under one lock.
 */
using System.Collections.Concurrent;

namespace Syrora.MpConfig.Core;

public class ConnectionCache : IConnectionCache, IDisposable
{
    private const int DefaultCacheSize = 10;
    private readonly LeastRecentlyUsedDictionary<string, IConnectionState> connectionStateCaches;
    private bool disposedValue;
    private readonly object connectionCachelock = new();
    private readonly ConcurrentDictionary<string, IConnectionState> disposedConnections = new();

    public ConnectionCache(IConnectionCacheInputProvider? connectionCacheInputProvider)
    {
        // Without an input provider, the cache holds 10 connections.
        int cacheSize = connectionCacheInputProvider?.CacheSize ?? DefaultCacheSize;
        connectionStateCaches = new LeastRecentlyUsedDictionary<string, IConnectionState>(cacheSize);
    }
    
    private bool TryGetConnectionState(string id, out IConnectionState? connectionState)
    {
        // Parked connections are checked too, so a database whose connection was evicted during a
        // transaction keeps using that same connection until the scope closes.
        return connectionStateCaches.TryGetValue(id, out connectionState) ||
               disposedConnections.TryGetValue(id, out connectionState);
    }

    public IConnectionState? GetOrAdd(string id, Func<string, IConnectionState?> createConnectionFunc)
    {
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }
        
        var (databaseName, _) = id.SplitArtifactId();
        
        lock (connectionCachelock)
        {
            // The key is the database name, not the id, so all ids of one database share the
            // entry.
            if (!TryGetConnectionState(databaseName, out var connectionState))
            {
                // A null result from the factory is returned as is and nothing is cached, so the
                // next call tries to create the connection again.
                connectionState = createConnectionFunc(id);
                if (connectionState != null)
                {
                    var (key, valueToDispose) = connectionStateCaches.Add(databaseName, connectionState);
                    if (valueToDispose?.InTransition() == true)
                    {
                        disposedConnections.TryAdd(key, valueToDispose);
                        // The parked entry leaves the side map and is disposed only when its
                        // transaction scope closes.
                        valueToDispose.TransactionScope!.TransactionScopeOnClose += () =>
                        {
                            disposedConnections.TryRemove(key, out _);
                            valueToDispose.Dispose();
                        };
                    }
                    else
                    {
                        valueToDispose?.Dispose();
                    }
                }
            }

            return connectionState;
        }
    }
    
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                // Disposes every cached and parked connection; disposedValue makes a second call
                // do nothing.
                foreach (var cache in connectionStateCaches.Clear())
                {
                    cache?.Dispose();
                }
                
                foreach (var connections in disposedConnections.Values)
                {
                    connections?.Dispose();
                }
                disposedConnections.Clear();
                disposedValue = true;
            }
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
