/*
 * The steps the turn-on-Bluetooth screen can take: go on, finish early, or go back.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Module.Contracts.ReusableBlocks;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Bluetooth.TurnBluetoothOn;

public interface ITurnBluetoothOnFlow : ITurnBluetoothOnFacade
{
    Task GoNextAsync();

    Task FinishAsync();

    Task GoBackAsync();
}
