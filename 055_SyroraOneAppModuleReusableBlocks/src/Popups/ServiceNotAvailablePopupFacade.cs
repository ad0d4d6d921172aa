/*
 * Starts the service-not-available popup by navigating to its view model under the popup
 * navigation tag; the returned task is that navigation.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;
using Syrora.OneApp.Module.ReusableBlocks.Core.Popups.Infrastructure;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Popups;

public sealed class ServiceNotAvailablePopupFacade(INavigationService navigationService) : IServiceNotAvailablePopupFacade
{
    public Task Start() => navigationService.NavigateToAsync<ServiceNotAvailableViewModel>(PopupNavigation.Tag);
}
