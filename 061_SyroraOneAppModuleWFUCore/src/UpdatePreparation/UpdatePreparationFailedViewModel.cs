/*
 * Shown after update preparation fails, this view model offers a try-again and a go-back command,
 * and both call the flow's GoBackAsync, so either button returns to the previous step.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.WFU.Core.Navigation;
using ReactiveUI;
using Unit = System.Reactive.Unit;

namespace Syrora.OneApp.Module.WFU.Core.UpdatePreparation;

/// <summary>
/// View model for WFU update preparation failed result.
/// </summary>
public class UpdatePreparationFailedViewModel : ReactiveObject, IContainBackButton
{
    public UpdatePreparationFailedViewModel(IWfuFlow wfuFlow)
    {
        TryAgainCommand = ReactiveCommand.CreateFromTask(wfuFlow.GoBackAsync);
        GoBackCommand = ReactiveCommand.CreateFromTask(wfuFlow.GoBackAsync);
    }

    public ICommand TryAgainCommand { get; }

    public ICommand GoBackCommand { get; }
}
