using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.WFU.Core.Navigation;
using ReactiveUI;

namespace Syrora.OneApp.Module.WFU.Core.ViewModels;

/// <summary>
/// ViewModel for showing a warning about connect Hearing Aids
/// </summary>
public class ConnectHisViewModel : ReactiveObject, IContainBackButton
{
    public ICommand GoBackCommand { get; }

    /// <summary>
    /// Only back navigation is offered. Going forward from here is left to other code.
    /// </summary>
    public ConnectHisViewModel(IWfuFlow wfuFlow)
    {
        GoBackCommand = ReactiveCommand.CreateFromTask(wfuFlow.GoBackAsync);
    }
}
