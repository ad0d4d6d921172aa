/*
 * Goes back one level and hands the parameter to the popped-to target. If any popup is open, the
 * top popup is popped; otherwise the regular page stack is popped.
 */
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.UI.Core.Navigation;

namespace Syrora.OneApp.Lib.UI.Navigation.Actions;

[Open]
internal class GoBackNavigationAction<T> : BaseNavigationAction, INavigationActionAsync<T>
{
    public virtual Task ExecuteAsync(NavigationTag tag, T param, bool animated = true)
    {
        if (PopupNavigationController.PopupStack.Count > 0)
        {
            return PopupNavigationController.PopAsync(param, tag, animated);
        }
        return NavigationController.PopAsync(param, tag, animated);
    }
}
