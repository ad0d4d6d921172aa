/*
 * This is the parameterless go-back. It passes Unit.Default to the generic version so that both
 * share the same popup-first logic.
 */
using System.Reactive;
using Syrora.OneApp.Lib.UI.Core.Navigation;

namespace Syrora.OneApp.Lib.UI.Navigation.Actions;

internal sealed class GoBackNavigationAction : GoBackNavigationAction<Unit>, INavigationActionAsync
{
    public Task ExecuteAsync(NavigationTag tag, bool animated = true)
    {
        return ExecuteAsync(tag, Unit.Default, animated);
    }
}
