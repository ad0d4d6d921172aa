/*
 * Groups three popup facades behind read-only properties; this interface itself declares and
 * inherits no Start method.
 */
namespace Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;

public interface IPopupFacade
{
  INoInternetPopupFacade NoInternet { get; }
  ISomethingWentWrongPopupFacade SomethingWentWrong { get; }
  IServiceNotAvailablePopupFacade ServiceNotAvailable { get; }
}
