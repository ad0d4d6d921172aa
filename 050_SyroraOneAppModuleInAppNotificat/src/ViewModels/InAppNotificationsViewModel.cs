/*
 * Shows the marketing messages held by the message service. Every navigation to the screen runs
 * the refresh command, which awaits the service's refresh and then copies its current list into
 * Notifications. Tapping a message hands that message to the flow's details screen.
 */
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.InAppNotifications.Core.Flow;
using Syrora.OneApp.Module.InAppNotifications.Core.MarketingCommunication;

namespace Syrora.OneApp.Module.InAppNotifications.Core.ViewModels;

/// <summary>
/// The list of marketing messages, refreshed from the message service each time the screen is shown.
/// </summary>
public class InAppNotificationsViewModel : ReactiveObject, INavigationAware
{
    private readonly IMarketingCommunicationService _marketingCommunicationService;

    public InAppNotificationsViewModel(IMarketingCommunicationService marketingCommunicationService, IInAppNotificationsFlow flow)
    {
        _marketingCommunicationService = marketingCommunicationService;
        RefreshCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            await _marketingCommunicationService.RefreshNotifications();
            // The list is read only after the await, so the old list stays shown until the refresh
            // ends and is kept if the refresh throws.
            Notifications = _marketingCommunicationService.MarketingCommunicationMessages;
        });
        OpenNotificationCommand = ReactiveCommand.CreateFromTask<MarketingCommunicationMessage>(flow.ShowDetailsAsync);
    }

    /// <summary>
    /// Starts empty so the bound list is never null before the first refresh ends.
    /// </summary>
    [Reactive] public IReadOnlyList<MarketingCommunicationMessage> Notifications { get; private set; } = [];

    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> RefreshCommand { get; }

    public ICommand OpenNotificationCommand { get; }

    public void OnNavigatedTo()
    {
        // ReactiveCommand's Execute runs only once subscribed, so Subscribe is what starts the
        // refresh.
        RefreshCommand.Execute().Subscribe();
    }
}
