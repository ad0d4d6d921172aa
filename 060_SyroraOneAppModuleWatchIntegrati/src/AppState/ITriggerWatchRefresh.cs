/*
 * Exposes a single Refresh call, which WatchRefreshTriggersTracker implements by emitting the
 * current time.
 */
namespace Syrora.OneApp.Module.WatchIntegration.Core.AppState
{
    public interface ITriggerWatchRefresh
    {
        void Refresh();
    }
}
