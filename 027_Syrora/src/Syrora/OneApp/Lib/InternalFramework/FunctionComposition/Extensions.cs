/*
 * Pipeline helpers for chaining work on values and tasks: each awaits its source first, then runs
 * a side action (Tap), a transform (Map) or a null-guarded transform (Bind), while Retry re-runs a
 * task factory through Rx. An exception from the awaited source propagates before the delegate
 * runs.
 */
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;

namespace Syrora.OneApp.Lib.InternalFramework.FunctionComposition;

public static class Extensions
{
    /// <summary>
    /// The action sees the awaited value and the same value is returned, so it can inspect or log
    /// in the middle of a chain without changing it.
    /// </summary>
    public static async Task<T> Tap<T>(this Task<T> source, Action<T> action)
    {
        T target = await source;
        action(target);
        return target;
    }

    public static async Task<T> TapAsync<T>(this Task<T> source, Func<T, Task> asyncAction)
    {
        T target = await source;
        await asyncAction(target);
        return target;
    }

    public static async Task TapAsync(this Task source, Func<Task> asyncAction)
    {
        await source;
        await asyncAction();
    }

    public static async Task<TOut> MapAsync<TIn, TOut>(this Task<TIn> target, Func<TIn, Task<TOut>> map)
    {
        TIn targetResult = await target;
        return await map(targetResult);
    }

    public static async Task<TOut> MapAsync<TIn, TOut>(this Task<TIn> target, Func<TIn, TOut> map)
    {
        TIn targetResult = await target;
        return map(targetResult);
    }

    public static TOut Map<TIn, TOut>(this TIn target, Func<TIn, TOut> map)
    {
        return map(target);
    }

    /// <summary>
    /// Runs the map function only if the target is not null.
    /// Otherwise, returns default.
    /// </summary>
    public static async Task<TOut?> BindAsync<TIn, TOut>(this Task<TIn?> target, Func<TIn, TOut> map)
        where TIn : class where TOut : class
    {
        // A null Task, not only a null result, gives default without awaiting anything.
        if (target is null)
        {
            return default;
        }
        TIn? targetResult = await target;
        return targetResult is null ? default : map(targetResult);
    }

    /// <summary>
    /// Runs the map function only if the target is not null.
    /// Otherwise, returns default.
    /// </summary>
    public static TOut? Bind<TIn, TOut>(this TIn? target, Func<TIn, TOut> map)
        where TIn : class where TOut : class
    {
        return target is null ? default : map(target);
    }

    /// <summary>
    /// Observable.FromAsync calls the factory again on each subscription and Retry resubscribes
    /// after a failure, so count is the total number of attempts: with 3, a factory that always
    /// fails runs three times and the last exception faults the returned task.
    /// </summary>
    public static Task Retry(this Func<Task> task, int count)
    {
        return Observable.FromAsync(task).Retry(count).ToTask();
    }
}
