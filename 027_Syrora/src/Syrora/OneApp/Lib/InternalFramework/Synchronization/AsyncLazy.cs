/*
 * Runs the factory on the thread pool the first time the instance is awaited or Init is called;
 * every later call shares that same Task.
 */
using System.Runtime.CompilerServices;

namespace Syrora.OneApp.Lib.InternalFramework.Synchronization;
public sealed class AsyncLazy<T>
{
    readonly Lazy<Task<T>> _instance;

    public AsyncLazy(Func<T> factory)
        => _instance = new Lazy<Task<T>>(() => Task.Run(factory));

    public AsyncLazy(Func<Task<T>> factory)
        => _instance = new Lazy<Task<T>>(() => Task.Run(factory));

    public TaskAwaiter<T> GetAwaiter() => _instance.Value.GetAwaiter();

    public Task<T> Init() => _instance.Value;
}
