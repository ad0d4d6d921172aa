/*
 * Exposes the page and popup navigation controllers and takes the MAUI and Mopups navigation
 * services through Initialize.
 */
using Microsoft.Maui.Controls;
using Mopups.Interfaces;

namespace Syrora.OneApp.Lib.UI.Navigation;

public interface INavigationProvider
{
    INavigationController NavigationController { get;  }

    IPopupNavigationController PopupNavigationController { get; }

    void Initialize(INavigation navigation, IPopupNavigation popupNavigation);
}
