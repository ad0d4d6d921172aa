/*
 * Runs a flow that shows the turn-Bluetooth-on page and ends through one of three exits. Start
 * navigates under a fixed tag, then watches Bluetooth state so that the first on value calls
 * GoNextAsync. GoNextAsync, FinishAsync and GoBackAsync all end in FinishFlow, which stops
 * watching, awaits the matching caller callback and removes the tagged pages. Before Start stores
 * a parameter, every exit skips its callback.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;

using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Contracts.ReusableBlocks;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Bluetooth.TurnBluetoothOn;

/// <summary>
/// Shows the turn-Bluetooth-on screen and goes on with the caller's OnBluetoothGiven once the phone reports Bluetooth
/// on.
/// </summary>
public sealed class TurnBluetoothOnFlow : ITurnBluetoothOnFlow
{
    private readonly INavigationService _navigationService;
    private readonly IBluetoothStateTracker _bluetoothStateTracker;
    private readonly NavigationTag _navigationTag = new("TurnBluetoothOnFlow");
    private TurnBluetoothOnParameter? _parameter;
    private IDisposable? _bluetoothSubscription;

    public TurnBluetoothOnFlow(INavigationService navigationService, IBluetoothStateTracker bluetoothStateTracker)
    {
        _navigationService = navigationService;
        _bluetoothStateTracker = bluetoothStateTracker;
    }

    public async Task Start(TurnBluetoothOnParameter parameter)
    {
        _parameter = parameter;
        await _navigationService.NavigateToAsync<TurnBluetoothOnViewModel, bool>(_navigationTag, parameter is not null);
        // Drops the watcher from an earlier Start, so a repeated Start leaves one watcher.
        _bluetoothSubscription?.Dispose();
        // Take(1) reacts only to the first on value, and Concat runs GoNextAsync as an awaited
        // step.
        _bluetoothSubscription = _bluetoothStateTracker.BluetoothStateObservable
            .Where(isOn => isOn)
            .Take(1)
            .Select(_ => Observable.FromAsync(GoNextAsync))
            .Concat()
            .Subscribe();
    }

    public async Task GoNextAsync()
    {
        await FinishFlow(_parameter?.OnBluetoothGiven() ?? Task.CompletedTask);
    }

    public async Task FinishAsync()
    {
        await FinishFlow(_parameter?.OnSkipRequested() ?? Task.CompletedTask);
    }

    public async Task GoBackAsync()
    {
        await FinishFlow(_parameter?.OnBackRequested?.Invoke() ?? Task.CompletedTask);
    }

    private async Task FinishFlow(Task task)
    {
        // Stopping the watcher first keeps a later Bluetooth-on value from calling GoNextAsync
        // after a skip or back exit.
        _bluetoothSubscription?.Dispose();
        _bluetoothSubscription = null;
        await task;
        // Pages are removed only after the callback finishes; if it throws, they stay.
        await _navigationService.RemovePagesAsync(_navigationTag);
    }
}
