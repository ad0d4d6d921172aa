/*
 * Backs the invalid Auracast code screen, whose only behavior is a back command that delegates to
 * the join flow's GoBackAsync.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteControl.Core.Auracast;

public sealed class AuracastInvalidCodeViewModel : OneAppViewModel, INavigationAware, IContainBackButton
{
    public AuracastInvalidCodeViewModel(IAuracastJoinFlow auracastJoinFlow)
    {
        GoBackCommand = ReactiveCommand.CreateFromTask(auracastJoinFlow.GoBackAsync);
    }

    public ICommand GoBackCommand { get; }
}
