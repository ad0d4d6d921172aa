/*
 * Navigates within the app using the shared navigation service. Starting with an id looks the
 * message up in the service's current list before showing its details.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.InAppNotifications.Core.MarketingCommunication;
using Syrora.OneApp.Module.InAppNotifications.Core.ViewModels;

namespace Syrora.OneApp.Module.InAppNotifications.Core.Flow;

/// <summary>
/// Opens the message list, or one message's details (from the list or from a notification's deep link).
/// </summary>
public class InAppNotificationsFlow(INavigationService navigationService, IMarketingCommunicationService marketingCommunicationService)
    : IInAppNotificationsFlow
{
    /// <summary>
    /// One tag, named after this class, is shared by every navigation this flow starts.
    /// </summary>
    private readonly NavigationTag _tag = new(nameof(InAppNotificationsFlow));

    public Task Start()
    {
        return navigationService.NavigateToAsync<InAppNotificationsViewModel>(_tag);
    }

    public Task Start(Guid notificationId)
    {
        // The list contains only messages that have not expired, so an unknown or expired id
        // completes without navigating anywhere.
        var message = marketingCommunicationService.MarketingCommunicationMessages.FirstOrDefault(m => m.Id == notificationId);
        return message is null ? Task.CompletedTask : ShowDetailsAsync(message);
    }

    public Task ShowDetailsAsync(MarketingCommunicationMessage message)
    {
        // Passes the message as the navigation parameter for the details view model.
        return navigationService.NavigateToAsync<InAppNotificationDetailsViewModel, MarketingCommunicationMessage>(_tag, message);
    }
}
