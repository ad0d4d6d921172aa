/*
 * Holds the notifier and builds both the page and popup navigation controllers once Initialize
 * receives the platform navigation objects; until then both properties throw.
 */
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Mopups.Interfaces;

namespace Syrora.OneApp.Lib.UI.Navigation;

internal sealed class NavigationProvider : INavigationProvider
{
    private readonly INavigationAwareNotifier _navigationAwareNotifier;
    private INavigationController? _navigationController;
    private IPopupNavigationController? _popupNavigationController;
    
    /// <summary>
    /// Every access before Initialize throws InvalidOperationException.
    /// </summary>
    public INavigationController NavigationController => 
        _navigationController ?? throw new  InvalidOperationException("You need to call Initialize method to initialize current INavigation first.");

    public IPopupNavigationController PopupNavigationController => 
        _popupNavigationController ?? throw new  InvalidOperationException("You need to call Initialize method to initialize current INavigation first.");

    public NavigationProvider(INavigationAwareNotifier navigationAwareNotifier)
    {
        _navigationAwareNotifier = navigationAwareNotifier;
    }

    /// <summary>
    /// Calling this again replaces both controllers with new ones bound to the new navigation
    /// objects.
    /// </summary>
    public void Initialize(INavigation navigation, IPopupNavigation popupNavigation)
    {
        _navigationController = new NavigationController(navigation, _navigationAwareNotifier);
        _popupNavigationController = new PopupNavigationController(popupNavigation, navigation, _navigationAwareNotifier);
    }
}
