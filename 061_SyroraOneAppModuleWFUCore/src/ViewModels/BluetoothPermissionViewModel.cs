/*
 * Screen model for the Bluetooth permission request, offering only a back command that returns to
 * the previous step of the update flow.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.WFU.Core.Navigation;
using ReactiveUI;

namespace Syrora.OneApp.Module.WFU.Core.ViewModels;

/// <summary>
/// ViewModel for showing a request for Bluetooth permission
/// </summary>
public class BluetoothPermissionViewModel : ReactiveObject, IContainBackButton
{
    public ICommand GoBackCommand { get; }

    public BluetoothPermissionViewModel(IWfuFlow wfuFlow)
    {
        GoBackCommand = ReactiveCommand.CreateFromTask(wfuFlow.GoBackAsync);
    }
}
