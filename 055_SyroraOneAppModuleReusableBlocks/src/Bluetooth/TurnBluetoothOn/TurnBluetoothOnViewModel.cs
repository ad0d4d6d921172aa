/*
 * Binds three commands for the Bluetooth screen. Turning Bluetooth on goes to the Bluetooth
 * service, while pairing later and going back go to the flow. The navigation parameter sets
 * PairLaterVisible.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Services;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using ReactiveUI;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Bluetooth.TurnBluetoothOn;

/// <summary>
/// Asks to turn Bluetooth on; "pair later" is offered only when the flow was started with a parameter.
/// </summary>
public sealed class TurnBluetoothOnViewModel : ReactiveObject, IContainBackButton, INavigationAware<bool>
{
    private bool _pairLaterVisible;

    public TurnBluetoothOnViewModel(ITurnBluetoothOnFlow flow, ITurnOnBluetoothService turnOnBluetoothService)
    {
        TurnItOnCommand = ReactiveCommand.Create(turnOnBluetoothService.TurnBluetoothOn);
        PairLaterCommand = ReactiveCommand.CreateFromTask(flow.FinishAsync);
        GoBackCommand = ReactiveCommand.CreateFromTask(flow.GoBackAsync);
    }

    public ICommand TurnItOnCommand { get; }

    public ICommand PairLaterCommand { get; }

    public ICommand GoBackCommand { get; }

    public bool PairLaterVisible
    {
        get => _pairLaterVisible;
        // RaiseAndSetIfChanged notifies the view only when the value actually changes.
        private set => this.RaiseAndSetIfChanged(ref _pairLaterVisible, value);
    }

    /// <summary>
    /// False hides the pair-later button, which is also the state before any parameter arrives.
    /// </summary>
    public void HandleInputParameter(bool param) => PairLaterVisible = param;
}
