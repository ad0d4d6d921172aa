using System;

namespace Syrora.MpConfig.Core;

/// <summary>
/// Defines the connection cache that should be responsible for 'caching' the connection state.
/// </summary>
public interface IConnectionCache : IDisposable
{
    /// <summary>
    /// Gets the connection state from the delegate, or returns the current connection state.
    /// </summary>
    /// <param name="id">The identifier for the connection state that we are interested in.</param>
    /// <param name="createConnectionFunc">The factory method to create the connection state if it is not already set and can be cached.</param>
    /// <returns>A connection state that was either cached, or that was created with the delegate that was provided as a param.</returns>
    IConnectionState GetOrAdd(string id, Func<string, IConnectionState> createConnectionFunc);
}
