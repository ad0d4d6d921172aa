/*
 * An observable widget-state tracker that also exposes the latest state synchronously through
 * CurrentState, which AndroidForegroundService resends.
 */
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Trackers;
using Syrora.OneApp.Platforms.Android.Widget.AppState;

namespace Syrora.OneApp.Platforms.Android.Widget.AppState;

public interface IWidgetStateTracker : IWatchTracker<WidgetState>, IObservable<WidgetState>
{
    WidgetState CurrentState { get; }
}
