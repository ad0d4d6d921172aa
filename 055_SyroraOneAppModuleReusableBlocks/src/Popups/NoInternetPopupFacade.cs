/*
 * Shows the no-internet popup, or runs a caller's action only when the network state provider
 * reports the internet as reachable.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Networking.Contracts.Tools;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Contracts;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;
using Syrora.OneApp.Module.ReusableBlocks.Core.Popups.Infrastructure;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Popups;

public sealed class NoInternetPopupFacade(INavigationService navigationService, INetworkStateProvider networkStateProvider) : INoInternetPopupFacade
{

    public Task Start() => navigationService.NavigateToAsync<NoInternetViewModel>(PopupNavigation.Tag);

    /// <summary>
    /// Reachability is read once per call; when offline the action is neither run nor retried, and
    /// only the popup is shown.
    /// </summary>
    public Task RunIfInternetAvailable(Func<Task> onInternetAvailable)
    {
        return networkStateProvider.IsInternetReachable
                   ? onInternetAvailable.Invoke()
                   : Start();
    }
}
