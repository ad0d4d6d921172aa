/*
 * Adds no members to IModuleFacade, typed with TurnBluetoothOnParameter.
 */
namespace Syrora.OneApp.Module.Contracts.ReusableBlocks;

public interface ITurnBluetoothOnFacade : IModuleFacade<TurnBluetoothOnParameter>
{
}
