/*
 * Handles a refresh request from the watch by calling Refresh on the injected
 * ITriggerWatchRefresh.
 */
using Syrora.OneApp.Lib.WatchIntegration.Contracts;
using Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Trackers;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.WatchIntegration.Core.WatchIntents;

public class RefreshWatchStateIntentHandler : WatchIntentHandlerBase<RefreshWatchAppStateRequest>
{
    private ITriggerWatchRefresh triggerWatchRefresh;

    public RefreshWatchStateIntentHandler(ITriggerWatchRefresh triggerWatchRefresh)
    {
        this.triggerWatchRefresh = triggerWatchRefresh;
    }

    protected override Task Handle(RefreshWatchAppStateRequest requestData)
    {
        // Any result of Refresh is discarded and a completed task is returned, so the dispatch
        // does not wait for it.
        this.triggerWatchRefresh.Refresh();
        return Task.CompletedTask;
    }
}
