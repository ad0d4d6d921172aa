/*
 * Closes the current popup by going back under the shared popup tag, the same tag the popup
 * facades navigate with.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.UI.Core.Navigation;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Popups.Infrastructure;

public sealed class PopupDismissingFlow(INavigationService navigationService) : IPopupDismissingFlow
{
    public Task DismissAsync()
    {
        return navigationService.GoBackAsync(PopupNavigation.Tag);
    }
}
