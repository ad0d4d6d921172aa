/*
 * Shows the page registered for TViewModel without a parameter. A Mopups PopupPage goes to the
 * popup controller; any other page is pushed on the regular navigation stack.
 */
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Navigation.Extensions;
using Mopups.Pages;

namespace Syrora.OneApp.Lib.UI.Navigation.Actions;

internal sealed class ViewModelNavigationAction<TViewModel> : BaseNavigationAction
    , INavigationActionAsync
{
    public Task ExecuteAsync(NavigationTag tag, bool animated = true)
    {
        var page = RegistratorViewExtensions.GetPage<TViewModel>();
        return page is PopupPage popupPage
            ? PopupNavigationController.PushAsync(popupPage, tag, animated)
            : NavigationController.PushAsync(page, tag, animated);
    }
}
