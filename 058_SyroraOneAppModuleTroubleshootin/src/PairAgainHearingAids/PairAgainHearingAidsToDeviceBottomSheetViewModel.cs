/*
 * Backs the bottom sheet shown after an unpair, whose only command hands off to the flow's
 * GoToPairing, which runs the stored callback and then removes the flow's pages.
 */
using System.Windows.Input;
using ReactiveUI;
using Syrora.OneApp.Lib.UI.Core.Navigation;

namespace Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.PairAgainHearingAids;

public class PairAgainHearingAidsToDeviceBottomSheetViewModel : ReactiveObject, INavigationAware
{
    public PairAgainHearingAidsToDeviceBottomSheetViewModel(IPairAgainHearingAidsToDeviceFlow flow)
    {
        this.PairAgain = ReactiveCommand.CreateFromTask(flow.GoToPairing);
    }

    public ICommand PairAgain { get; }
}
