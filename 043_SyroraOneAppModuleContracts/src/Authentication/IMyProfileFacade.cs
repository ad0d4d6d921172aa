/*
 * Adds no members to IModuleFacade; only the interface type differs.
 */
namespace Syrora.OneApp.Module.Contracts.Authentication;

public interface IMyProfileFacade : IModuleFacade
{
}
