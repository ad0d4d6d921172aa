/*
 * Base for navigation actions: each instance resolves the navigation provider from the running
 * application once, when it is constructed, and exposes that provider's page and popup
 * controllers.
 */
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Lib.UI.Navigation;

public abstract class BaseNavigationAction
{
    private readonly INavigationProvider _navigationProvider = Application.Current!.ResolveService<INavigationProvider>();

    protected INavigationController NavigationController => _navigationProvider.NavigationController;

    protected IPopupNavigationController PopupNavigationController => _navigationProvider.PopupNavigationController;
}
