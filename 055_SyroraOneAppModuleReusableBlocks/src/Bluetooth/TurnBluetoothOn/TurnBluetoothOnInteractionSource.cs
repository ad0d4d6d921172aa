/*
 * Links the BluetoothOff alert-bar message to an action that asks the turn-on service to switch
 * Bluetooth on. The map is built once in the constructor and exposed read-only, so it holds just
 * that one message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Syrora.OneApp.Lib.AppMessaging.Contracts.Messages;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Services;
using Syrora.OneApp.Lib.UI.Core.ViewModels.AlertBar.Interactions;
using Syrora.OneApp.Module.Contracts.ReusableBlocks;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Bluetooth.TurnBluetoothOn;

public class TurnBluetoothOnInteractionSource : IAlertBarInteractionSource
{
    private readonly ITurnBluetoothOnFacade _turnBluetoothOnFacade;
    private readonly ITurnOnBluetoothService _turnOnBluetoothService;

    public TurnBluetoothOnInteractionSource(ITurnBluetoothOnFacade turnBluetoothOnFacade,
        ITurnOnBluetoothService turnOnBluetoothService)
    {
        _turnBluetoothOnFacade = turnBluetoothOnFacade;
        _turnOnBluetoothService = turnOnBluetoothService;
        Interactions = new Dictionary<AppMessageId, Func<Task>>
        {
            [AppMessageId.BluetoothOff] = TurnOnBluetoothInteraction
        };
    }

    public IReadOnlyDictionary<AppMessageId, Func<Task>> Interactions { get; }

    private Task TurnOnBluetoothInteraction()
    {
        // This only asks for Bluetooth. The returned task is already complete, so callers don't
        // wait for the state to change.
        _turnOnBluetoothService.TurnBluetoothOn();

        return Task.CompletedTask;
    }
}
