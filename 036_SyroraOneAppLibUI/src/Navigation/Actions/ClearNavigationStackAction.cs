/*
 * Clears the navigation controller's whole stack in one awaited call, with no tag or animation
 * flag.
 */
using System.Reactive;
using Syrora.OneApp.Lib.UI.Core.Navigation;

namespace Syrora.OneApp.Lib.UI.Navigation.Actions;

internal sealed class ClearNavigationStackAction : BaseNavigationAction
{
    public async Task ExecuteAsync()
    {
        await NavigationController.ClearNavigationStackAsync();
    }
}
