/*
 * Shows the result of a failed update, read from the flow context where the in-progress screen
 * stored it. Try again moves the flow forward and leave moves it back. The alert bar uses the
 * update-specific priorities.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar;
using Syrora.OneApp.Module.WFU.Core.Navigation;
using Syrora.OneApp.Module.WFU.Core.Navigation.Context;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Unit = System.Reactive.Unit;

namespace Syrora.OneApp.Module.WFU.Core.ViewModels;

public class UpdateFailedViewModel : ReactiveObject, IContainAlertBar
{
    public UpdateFailedViewModel(IWfuFlow wfuFlow, IAlertBarViewModelBuilder alertBarViewModelBuilder)
    {
        // The result is read once here, so changes made to the context afterwards do not reach
        // this property.
        UpdateState = wfuFlow.Context.Result;
        LeaveUpdateCommand = ReactiveCommand.CreateFromTask(wfuFlow.GoBackAsync);
        TryAgainCommand = ReactiveCommand.CreateFromTask(wfuFlow.GoNextAsync);
        AlertBarViewModel = alertBarViewModelBuilder.WithCustomPriorities(AlertPriorities.WfuPriorities).Build();
    }

    public ICommand TryAgainCommand { get; }

    public ICommand LeaveUpdateCommand { get; }

    [Reactive]
    public UpdateResult? UpdateState { get; set; }

    public IAlertBarViewModel AlertBarViewModel { get;  }
}
