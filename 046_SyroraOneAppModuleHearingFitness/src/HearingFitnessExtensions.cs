using System.Reactive.Linq;

namespace Syrora.OneApp.Module.HearingFitness.Core;

internal static class HearingFitnessExtensions
{
    /// <summary>
    /// Runs the action once the task has completed.
    /// </summary>
    public static async Task Do(this Task task, Action<Task> action)
    {
        await task;
        action(task);
    }

    /// <summary>
    /// Emits each value with the one before it; the first value comes with default as its predecessor.
    /// </summary>
    public static IObservable<(T? Old, T New)> Pairwise<T>(this IObservable<T> source) where T : class
    {
        return source
            .Scan(((T?)null, (T?)null), (pair, current) => (pair.Item2, current))
            .Select(pair => (pair.Item1, pair.Item2!));
    }
}
