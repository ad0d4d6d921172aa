using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.WFU.Core.Navigation;
using ReactiveUI;

namespace Syrora.OneApp.Module.WFU.Core.ViewModels;

/// <summary>
/// ViewModel for showing a request to turn Bluetooth on
/// </summary>
public class TurnBluetoothOnViewModel : ReactiveObject, IContainBackButton
{
    public ICommand GoBackCommand { get; }

    /// <summary>
    /// Only offers back navigation. Moving forward is not triggered from this view model.
    /// </summary>
    public TurnBluetoothOnViewModel(IWfuFlow wfuFlow)
    {
        GoBackCommand = ReactiveCommand.CreateFromTask(wfuFlow.GoBackAsync);
    }
}
