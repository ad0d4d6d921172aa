/*
 * Screen model with a single command that advances the update flow; it has no back command and
 * does not implement IContainBackButton.
 */
using System.Windows.Input;
using Syrora.OneApp.Module.WFU.Core.Navigation;
using ReactiveUI;

namespace Syrora.OneApp.Module.WFU.Core.ViewModels;

public class RestartHearingAidsViewModel : ReactiveObject
{
    /// <summary>
    /// The command for going next.
    /// </summary>
    public ICommand GoNextCommand { get; }

    public RestartHearingAidsViewModel(IWfuFlow wfuFlow)
    {
        GoNextCommand = ReactiveCommand.CreateFromTask(wfuFlow.GoNextAsync);
    }
}
