/*
 * Extends the watch tracker contract for WatchState with read access to the current state.
 */
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Trackers;

namespace Syrora.OneApp.Module.WatchIntegration.Core.StateTracking;

public interface IAppStateTracker : IWatchTracker<WatchState>
{
	WatchState CurrentState { get; }
}
