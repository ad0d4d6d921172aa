/*
 * Backs a page with a back button whose command asynchronously closes the learn-more flow through
 * CloseAsync.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.RemoteAssistance.Core.Flows.LearnMore;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels;

public class LearnMoreViewModel: ReactiveObject, IContainBackButton
{
    public LearnMoreViewModel(ILearnMoreFlow learnMoreFlow)
    {
        GoBackCommand = ReactiveCommand.CreateFromTask(() => learnMoreFlow.CloseAsync());
    }
    
    public ICommand GoBackCommand { get; }
}
