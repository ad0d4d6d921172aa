/*
 * Controls the lifetime of the trial-period-ended notification. It closes when the current session
 * closes or when its connected sides change. Its relevance answer never asks for closing.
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
public class TrialPeriodEndedNotificationLifetimeManager : NotificationLifetimeManagerBase
{
    [ImportingConstructor]
    public TrialPeriodEndedNotificationLifetimeManager(
        Lazy<INotificationTokensProvider> notificationTokensProvider, Lazy<IFittingSupport> fittingSupport,
        Lazy<IEventAggregator> eventAggregator, Lazy<INotificationService> notificationService) :
        base(notificationTokensProvider, fittingSupport, eventAggregator, notificationService)
    {
    }

    protected override Guid NotificationToken => NotificationTokensProvider.TrialPeriodEndedToken;

    protected override void RegisterClosingEvents()
    {
        CloseOn<SessionClosedEvent>(e => e.FittingSessionId == FittingSupport.SessionId);
        // Any connected-sides change in this session closes it. The technical-settings manager, by
        // contrast, requires a gained connection and ignores the session.
        CloseOn<ConnectedSidesChangedEvent>(e => e.FittingSessionId == FittingSupport.SessionId);
    }

    /// <summary>
    /// Always false; only the two events above close it.
    /// </summary>
    protected override bool ShouldCloseNotification() => false;
}
