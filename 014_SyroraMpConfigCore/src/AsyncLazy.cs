using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Syrora.MpConfig.Core;

/// <summary>
/// Creates an instance of an AsyncLazy class with a task factory
/// </summary>
/// <typeparam name="T">Class type</typeparam>
public class AsyncLazy<T> : Lazy<Task<T>>
{
    /// <summary>
    /// Creates an instance of an AsyncLazy class with a valuefactory
    /// </summary>
    /// <param name="valueFactory">Value factory to determine the type T</param>
    public AsyncLazy(Func<T> valueFactory)
        : base(() => Task.Run(valueFactory))
    { }

    /// <summary>
    /// Creates an instance of an AsyncLazy class with a task factory
    /// </summary>
    /// <param name="taskFactory">Task factory to determine the type T</param>
    public AsyncLazy(Func<Task<T>> taskFactory)
        : base(() => Task.Run(taskFactory))
    { }

    /// <summary>
    /// Returns a task awaiter for the AsyncLazy task
    /// </summary>
    /// <returns>TaskAwaiter</returns>
    public TaskAwaiter<T> GetAwaiter()
    {
        // Lets callers write "await lazy". The first read of Value starts the factory through
        // Task.Run on the thread pool. Lazy creates that task once, so later awaits share it,
        // including any fault.
        return Value.GetAwaiter();
    }
}
