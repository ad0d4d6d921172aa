/*
 * Adds no members to IModuleFacade, typed here with CompletionHandler.
 */
namespace Syrora.OneApp.Module.Contracts.ReusableBlocks;

public interface INoBluetoothPermissionFacade : IModuleFacade<CompletionHandler>
{
}
