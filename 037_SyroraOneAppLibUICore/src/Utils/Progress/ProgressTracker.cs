/*
 * Turns step values into an integer progress value that rises over time. Each known step maps to a
 * StepProgress range, and every step or tick raises the value by one within that range. Subclasses
 * supply the step table and the default timer.
 */
using System.Reactive.Linq;

namespace Syrora.OneApp.Lib.UI.Core.Utils.Progress;

public abstract class ProgressTracker<T> : IProgressTracker<T>
{
    protected abstract IObservable<long> DefaultIntervalObservable { get; }
    protected abstract Dictionary<T, StepProgress> StateToProgressLut { get; }

    public IObservable<int> TrackProgress(IObservable<T> stepObservable, IObservable<long>? intervalObservable = null)
    {
        intervalObservable ??= DefaultIntervalObservable;

        return stepObservable
            .Where(StateToProgressLut.ContainsKey)
            .Select(step => StateToProgressLut[step])
            .CombineLatest(intervalObservable, (stepProgress, _) => stepProgress)
            .Scan(0, Calculate)
            .DistinctUntilChanged();
    }

    private static int Calculate(int currentProgress, StepProgress newStepProgress)
    {
        // Example with range 10 to 30: from 0 it jumps to 10, then climbs 11, 12 and on to 30,
        // where it holds. Progress never decreases.
        if (currentProgress < newStepProgress.Initial)
        {
            return newStepProgress.Initial;
        }

        return currentProgress < newStepProgress.Limit
            ? currentProgress + 1
            : currentProgress;
    }
}

public sealed class StepProgress
{
    public int Initial { get; }
    public int Limit { get; }

    public StepProgress(int initial, int limit)
    {
        Initial = initial;
        Limit = limit;

        if (initial > limit)
        {
            throw new ArgumentException("Initial step can not be smaller than step limit");
        }
    }
}
