namespace Syrora.OneApp.Lib.WatchIntegration.Contracts.Trackers;

/// <summary>
/// A piece of the app's state as the watch shows it (volume, program, battery, ...); one tracker may serve several
/// kinds.
/// </summary>
public interface IWatchTracker<out T> : IObservable<T>
{
}
