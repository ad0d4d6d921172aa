/*
 * Bundles the three popup facades behind one entry point so callers take a single dependency; it
 * only stores what the container passes in.
 */
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Popups;

public class PopupFacade(INoInternetPopupFacade noInternet,
                         ISomethingWentWrongPopupFacade somethingWentWrong,
                         IServiceNotAvailablePopupFacade serviceNotAvailable) : IPopupFacade
{
    public INoInternetPopupFacade       NoInternet         { get; } = noInternet;
    public ISomethingWentWrongPopupFacade SomethingWentWrong { get; } = somethingWentWrong;
    public IServiceNotAvailablePopupFacade ServiceNotAvailable { get; } = serviceNotAvailable;
}
