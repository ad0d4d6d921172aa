/*
 * Shows the page registered for TViewModel, which must be INavigationAware of TParam, and passes
 * the parameter along. A PopupPage goes to the popup controller; anything else goes to the page
 * controller.
 */
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Navigation.Extensions;
using Mopups.Pages;

namespace Syrora.OneApp.Lib.UI.Navigation.Actions;

internal sealed class ViewModelNavigationAction<TViewModel, TParam> : BaseNavigationAction,
    INavigationActionAsync<TParam> where TViewModel : INavigationAware<TParam>
{
    public Task ExecuteAsync(NavigationTag tag, TParam parameter, bool animated = true)
    {
        var page = RegistratorViewExtensions.GetPage<TViewModel>();
        return page is PopupPage popupPage
            ? PopupNavigationController.PushAsync(popupPage, parameter, tag, animated)
            : NavigationController.PushAsync(page, parameter, tag, animated);
    }
}
