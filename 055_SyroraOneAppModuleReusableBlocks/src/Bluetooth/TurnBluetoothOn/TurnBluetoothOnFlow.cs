using System;
using System.Threading.Tasks;

using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Contracts.ReusableBlocks;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Bluetooth.TurnBluetoothOn;

public sealed class TurnBluetoothOnFlow : ITurnBluetoothOnFlow
{
    private readonly INavigationService _navigationService;
    private readonly NavigationTag _navigationTag = new("TurnBluetoothOnFlow");
    private TurnBluetoothOnParameter? _parameter;

    public TurnBluetoothOnFlow(INavigationService navigationService)
    {
        _navigationService = navigationService;
    }

    public Task Start(TurnBluetoothOnParameter parameter)
    {
        _parameter = parameter;
        // The navigation argument is true only when a parameter was given; a null parameter still
        // opens the screen.
        return _navigationService.NavigateToAsync<TurnBluetoothOnViewModel, bool>(_navigationTag, parameter is not null);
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

    /// <summary>
    /// The caller's callback is awaited before the pages under this flow's tag are removed, so a
    /// callback that throws leaves the screen open.
    /// </summary>
    private async Task FinishFlow(Task task)
    {
        await task;
        await _navigationService.RemovePagesAsync(_navigationTag);
    }
}
