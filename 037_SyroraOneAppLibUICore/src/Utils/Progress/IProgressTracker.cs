/*
 * Contract that turns a stream of steps into an integer progress stream, optionally paced by a
 * given interval.
 */
namespace Syrora.OneApp.Lib.UI.Core.Utils.Progress;

public interface IProgressTracker<T>
{
    IObservable<int> TrackProgress(IObservable<T> stepObservable, IObservable<long>? intervalObservable = null);
}
