/*
 * Backs the screen shown when no hearing aid is paired and offers two commands that leave it
 * through the entry-point navigation flow.
 */
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.Contracts.PairingFlow;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Flows;
using Syrora.OneApp.Module.HearingAids.Core.Navigation;
using ReactiveUI;

namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids
{
    public class FindMyHearingAidsUnpairedHiViewModel : ReactiveObject, IContainBackButton
    {
        public FindMyHearingAidsUnpairedHiViewModel(
            IEntryPointNavigationFlow entryPointNavigationFlow,
            IFindMyHearingAidsFlow findMyHearingAidsFlow)
        {
            // Going back is handled by the entry-point flow, not by the find-my-hearing-aids flow.
            GoBackCommand = ReactiveCommand.CreateFromTask(
                entryPointNavigationFlow.GoBackFromFmha);

            PairCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                // The pairing flow is started as an entry-point flow with no completion handler.
                await entryPointNavigationFlow.GoToPairingFlow(new PairingFlowCallbacks(PairingFlowCompletionHandler: null, IsEntryPointFlow: true));
                // This runs only after the pairing navigation task completes; if that call throws,
                // the find-my-hearing-aids flow is not finished.
                await findMyHearingAidsFlow.FinishFlow();
            });
        }

        public System.Windows.Input.ICommand GoBackCommand { get; }

        public System.Windows.Input.ICommand PairCommand { get; }
    }
}
