/*
 * Registers the in-app notifications module with a DryIoc registrator: the core module's
 * registrations first, then two page views each paired with its view model, then the marketing
 * communication notification paired with its model.
 */
using Syrora.OneApp.Lib.UI.Navigation.Extensions;
using Syrora.OneApp.Lib.UI.Notifications;
using Syrora.OneApp.Module.InAppNotifications.Core.Composition;
using Syrora.OneApp.Module.InAppNotifications.Core.MarketingCommunication;
using Syrora.OneApp.Module.InAppNotifications.Core.ViewModels;
using Syrora.OneApp.Module.InAppNotifications.UI.MarketingCommunication;
using Syrora.OneApp.Module.InAppNotifications.UI.Views;
using DryIoc;

namespace Syrora.OneApp.Module.InAppNotifications.UI.Composition;

/// <summary>
/// Composition class for the InAppNotifications module
/// </summary>
public static class InAppNotificationsComposition
{
    /// <summary>
    /// Make necessary registrations for the InAppNotifications module
    /// </summary>
    /// <param name="registrator">IOC Container registrator</param>
    public static void Configure(IRegistrator registrator)
    {
        InAppNotificationsCoreComposition.Configure(registrator);

        // Each page registration pairs a view type with its view model type, one pair per call.
        registrator.RegisterPage<InAppNotificationsView, InAppNotificationsViewModel>();
        registrator.RegisterPage<InAppNotificationDetailsView, InAppNotificationDetailsViewModel>();

        // The notification's Title and SubText read its model's MarketingCommunicationMessage and
        // fall back to an empty string when no model is set.
        registrator.RegisterNotification<MarketingCommunicationNotification, MarketingCommunicationNotificationModel>();
    }
}
