/*
 * Returns to the page registered for TViewModel. If a page of that type is already on the stack,
 * the pages above it are removed. Otherwise a new instance is pushed.
 */
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Navigation.Extensions;

namespace Syrora.OneApp.Lib.UI.Navigation.Actions;

internal sealed class GoBackToNavigationAction<TViewModel> : BaseNavigationAction, INavigationActionAsync
{
    public async Task ExecuteAsync(NavigationTag tag, bool animated = true)
    {
        // A page instance is resolved on every call, even when only its type is compared.
        var pageToCompare = RegistratorViewExtensions.GetPage<TViewModel>();
        if (NavigationController.NavigationStack.Any(x => x.GetType() == pageToCompare.GetType()))
        {
            NavigationController.RemoveAfter(pageToCompare.GetType(), tag);
            // [^1] is the top of the stack. If RemoveAfter left something above the target, one
            // more animated pop is done.
            if (NavigationController.NavigationStack[^1].GetType() != pageToCompare.GetType())
            {
                await NavigationController.PopAsync(tag, animated);
            }
        }
        else
        {
            await NavigationController.PushAsync(pageToCompare, tag, animated);
        }
    }
}
