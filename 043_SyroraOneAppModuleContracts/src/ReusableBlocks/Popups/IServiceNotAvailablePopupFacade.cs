/*
 * Adds no members to IModuleFacade; only the interface type differs.
 */
namespace Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;

public interface IServiceNotAvailablePopupFacade : IModuleFacade
{
}
