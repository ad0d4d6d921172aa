/*
 * Adds no members to IModuleFacade, typed with RequestLocationParameter.
 */
namespace Syrora.OneApp.Module.Contracts.ReusableBlocks;

public interface IRequestLocationFacade : IModuleFacade<RequestLocationParameter>
{
}
