/*
 * Runs the reconnect screen: Start records the caller's completion handler and either opens the
 * reconnect page or, when instruments are already connected or mid-update, finishes at once as
 * restored. Close reports the outcome to that stored handler and then removes the pages pushed
 * under this flow's tag.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Contracts;
using Syrora.OneApp.Module.Contracts.ReusableBlocks;
using Syrora.OneApp.Module.Contracts.Troubleshooting;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Reconnection;

public sealed class ReconnectFlowFacade(INavigationService navService,
                                        ITroubleshootingFacade troubleshootingFacade,
                                        ISessionStateTracker sessionStateTracker) : IReconnectFlowFacade, IReconnectFlow
{
    private readonly NavigationTag _navTag = new(nameof(ReconnectFlowFacade));
    /// <summary>
    /// Overwritten by each Start; Close reports to whichever handler the latest Start stored.
    /// </summary>
    private CompletionHandler? _completionHandler;

    public Task Start(CompletionHandler? completionHandler)
    {
        _completionHandler = completionHandler;

        return !sessionStateTracker.CurrentState.AllInstrumentsConnectedOrIncompleteUpdate()
                   ? navService.NavigateToAsync<ReconnectViewModel>(_navTag)
                   : Close(true);
    }

    public async Task Close(bool wasConnectionRestored)
    {
        if (wasConnectionRestored)
        {
            await _completionHandler.InvokeSuccessHandler();
        }
        else
        {
            await _completionHandler.InvokeFailureHandler();
        }

        // Runs after the handler, so it also runs on the immediate restored path, where no page
        // was pushed.
        await navService.RemovePagesAsync(_navTag);
    }

    public Task OpenTroubleshooting()
    {
        return troubleshootingFacade.Start(new TroubleshootingParameter(solution: TroubleshootingSolution.HearingAidsDisconnectedIssues));
    }
}
