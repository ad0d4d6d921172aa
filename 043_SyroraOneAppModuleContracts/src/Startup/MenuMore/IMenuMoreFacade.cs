/*
 * Adds no members to IModuleFacade; only the interface type differs.
 */
namespace Syrora.OneApp.Module.Contracts.Startup.MenuMore;

public interface IMenuMoreFacade : IModuleFacade
{
}
