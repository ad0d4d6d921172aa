/*
 * Contract for the Mopups popup stack, alongside INavigationController: push or pop a popup,
 * optionally passing a typed parameter, or remove them all; each call takes a NavigationTag.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Mopups.Pages;

namespace Syrora.OneApp.Lib.UI.Navigation;

public interface IPopupNavigationController
{
    IReadOnlyList<PopupPage> PopupStack { get; }

    Task PushAsync(PopupPage page, NavigationTag tag, bool animated = true);

    Task PushAsync<T>(PopupPage page, T parameter, NavigationTag tag, bool animated = true);

    Task PopAsync<T>(T parameter, NavigationTag tag, bool animated = true);

    Task PopAsync(NavigationTag tag, bool animated = true);

    Task RemoveAllAsync(NavigationTag tag, bool animated = true);
}
