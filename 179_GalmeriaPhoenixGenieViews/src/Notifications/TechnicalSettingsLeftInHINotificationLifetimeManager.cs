/*
 * Controls the lifetime of the notification about technical settings left in HI. It closes when
 * the current session closes, or when the connected sides change and a connection is gained. Its
 * relevance answer never asks for closing.
 */
using System;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.NotificationCenter;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Notifications;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Notifications;

[Export(typeof(INotificationLifetimeManager), IsSingleton = true)]
public class TechnicalSettingsLeftInHINotificationLifetimeManager : NotificationLifetimeManagerBase
{
    [ImportingConstructor]
    public TechnicalSettingsLeftInHINotificationLifetimeManager(
        Lazy<INotificationTokensProvider> notificationTokensProvider,
        Lazy<IFittingSupport> fittingSupport,
        Lazy<IEventAggregator> eventAggregator, Lazy<INotificationService> notificationService) :
        base(notificationTokensProvider, fittingSupport, eventAggregator, notificationService)
    {
    }

    protected override Guid NotificationToken => NotificationTokensProvider.TechnicalSettingsLeftInHIToken;

    protected override void RegisterClosingEvents()
    {
        CloseOn<SessionClosedEvent>(e => e.FittingSessionId == FittingSupport.SessionId);
        // The filter checks only GainedConnection and not the session id. A gained connection in
        // any session therefore closes it, while changes without a gained connection are ignored.
        CloseOn<ConnectedSidesChangedEvent>(e => e.GainedConnection());
    }

    /// <summary>
    /// Always false; closing relies solely on the two events above.
    /// </summary>
    protected override bool ShouldCloseNotification() => false;
}
