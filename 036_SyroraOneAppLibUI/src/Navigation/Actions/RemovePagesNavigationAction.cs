/*
 * Clears all navigation state by removing every popup first and then all navigation pages, using
 * the same tag and animation flag.
 */
using Syrora.OneApp.Lib.UI.Core.Navigation;

namespace Syrora.OneApp.Lib.UI.Navigation.Actions;

internal sealed class RemovePagesNavigationAction : BaseNavigationAction, INavigationActionAsync
{
    public async Task ExecuteAsync(NavigationTag tag, bool animated = true)
    {
        await PopupNavigationController.RemoveAllAsync(tag, animated);
        await NavigationController.RemoveAllNavigationPagesAsync(tag, animated);
    }
}
