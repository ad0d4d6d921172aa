/*
 * Handles a refresh request for the watch app state by asking the refresh trigger to refresh, then
 * completing immediately.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.WatchIntegration.Contracts;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.AppState;

namespace Syrora.OneApp.Module.WatchIntegration.Core.AppState
{
    public class RefreshWatchStateIntentHandler:WatchIntentHandlerBase<RefreshWatchAppStateRequest>
    {
        private readonly ITriggerWatchRefresh _triggerWatchRefresh;

        public RefreshWatchStateIntentHandler(ITriggerWatchRefresh triggerWatchRefresh)
        {
            _triggerWatchRefresh = triggerWatchRefresh;
        }

        protected override Task Handle(RefreshWatchAppStateRequest requestData)
        {
            // The request data is not read, so any request triggers the same refresh, and no work
            // is awaited.
            _triggerWatchRefresh.Refresh();
            return Task.CompletedTask;
        }
    }
}
