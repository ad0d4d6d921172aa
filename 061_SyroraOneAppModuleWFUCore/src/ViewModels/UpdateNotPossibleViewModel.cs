/*
 * Shown when an update cannot be done, this view model has one command, which moves the flow
 * forward with GoNextAsync.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.WFU.Core.Navigation;
using ReactiveUI;
using Unit = System.Reactive.Unit;

namespace Syrora.OneApp.Module.WFU.Core.ViewModels;

/// <summary>
/// View model for WFU update not possible.
/// </summary>
public sealed class UpdateNotPossibleViewModel : ReactiveObject, IContainBackButton
{
    public UpdateNotPossibleViewModel(IWfuFlow wfuFlow)
    {
        GoBackCommand = ReactiveCommand.CreateFromTask(wfuFlow.GoNextAsync);
    }

    public ICommand GoBackCommand { get; }
}
