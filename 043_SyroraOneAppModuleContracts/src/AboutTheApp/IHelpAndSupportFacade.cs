/*
 * Adds no members to IModuleFacade; only the interface type differs.
 */
namespace Syrora.OneApp.Module.Contracts.AboutTheApp;

public interface IHelpAndSupportFacade : IModuleFacade
{
}
