/*
 * An observable tracker of WatchState that also exposes the latest snapshot directly through
 * CurrentState.
 */
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Trackers;

namespace Syrora.OneApp.Module.WatchIntegration.Core.AppState
{
    public interface IAppStateTracker : IWatchTracker<WatchState>
    {
        WatchState CurrentState { get; }
    }
}
