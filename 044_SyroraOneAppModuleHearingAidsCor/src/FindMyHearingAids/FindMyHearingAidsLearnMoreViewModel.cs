/*
 * Backs a learn-more screen whose only member, GoBackCommand, wraps the flow's GoBackAsync in a
 * ReactiveCommand and keeps no state of its own.
 */
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Flows;
using ReactiveUI;

namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids
{
    public sealed class FindMyHearingAidsLearnMoreViewModel : ReactiveObject, IContainBackButton
    {
        public FindMyHearingAidsLearnMoreViewModel(IFindMyHearingAidsFlow findMyHearingAidsFlow)
        {
            GoBackCommand = ReactiveCommand.Create(findMyHearingAidsFlow.GoBackAsync);
        }

        public System.Windows.Input.ICommand GoBackCommand { get; }
    }
}
