/*
 * Opens and closes the notification management screen. Start reports a new random identifier under
 * the HearingFitness feature key and then navigates to NotificationManagementViewModel, and
 * GoBackAsync pops using the same per-class tag.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.LogPoints.Contracts.Enums;
using Syrora.OneApp.Lib.LogPoints.Contracts.ModuleIdentification;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.Contracts.AboutTheApp;

namespace Syrora.OneApp.Module.AboutTheApp.Core.Notifications;

public sealed class NotificationManagementFacade :
    INotificationManagementFacade,
    INotificationManagementFlow
{
    private readonly INavigationService _navigationService;
    private readonly IModuleIdentifyChangeNotifier _moduleIdentifyChangeNotifier;

    /// <summary>
    /// Identity changes from this screen are reported under the HearingFitness feature key.
    /// </summary>
    private readonly string _featureKey =
        GodzillaModulesKey.HearingFitness.ToString();

    private readonly NavigationTag _tag = new(nameof(NotificationManagementFacade));

    public NotificationManagementFacade(
        INavigationService navigationService,
        IModuleIdentifyChangeNotifier moduleIdentifyChangeNotifier)
    {
        _navigationService = navigationService;
        _moduleIdentifyChangeNotifier = moduleIdentifyChangeNotifier;
    }

    public Task Start()
    {
        // The notification is sent synchronously before navigation starts, so it goes out even if
        // the navigation task later fails.
        _moduleIdentifyChangeNotifier.NotifyModuleIdentifyChange(
            _featureKey,
            Guid.NewGuid().ToString());
        
        return _navigationService.NavigateToAsync<NotificationManagementViewModel>(_tag);
    }

    public Task GoBackAsync()
    {
        return _navigationService.GoBackAsync(_tag);
    }
}
