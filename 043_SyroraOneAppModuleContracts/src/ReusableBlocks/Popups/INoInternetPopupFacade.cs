/*
 * Extends IModuleFacade with one Task-returning method that accepts an asynchronous callback.
 */
namespace Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;

public interface INoInternetPopupFacade : IModuleFacade
{
  Task RunIfInternetAvailable(Func<Task> onInternetAvailable);
}
