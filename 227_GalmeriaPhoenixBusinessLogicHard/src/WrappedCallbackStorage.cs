/*
 * Keeps one wrapped callback per key in a concurrent dictionary, so an adapter can look one up,
 * register it once and later drop it, even from concurrent calls.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

using System.Collections.Concurrent;

internal class WrappedCallbackStorage<TKey, TWrappedCallback>
{
    private readonly ConcurrentDictionary<TKey, TWrappedCallback> wrappedCallbacks = new ConcurrentDictionary<TKey, TWrappedCallback>();

    public bool TryGetHalWrappedCallback(TKey key, out TWrappedCallback callback) => this.wrappedCallbacks.TryGetValue(key, out callback);

    /// <summary>
    /// If the key is already present, the stored wrapper is returned and the one passed in is
    /// discarded.
    /// </summary>
    public TWrappedCallback GetOrAddHalWrappedCallback(TKey key, TWrappedCallback wrappedCallback) => this.wrappedCallbacks.GetOrAdd(key, wrappedCallback);

    public bool RemoveWrappedCallback(TKey key)
    {
        // A null key returns false instead of reaching ConcurrentDictionary.TryRemove, which
        // throws ArgumentNullException for a null key.
        if (key is null)
        {
            return false;
        }

        return this.wrappedCallbacks.TryRemove(key, out _);
    }
}
