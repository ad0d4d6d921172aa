/*
 * Controls the lifetime of the trial-period-ends notification. It closes on any of three events:
 * session close, a trial period change, or a connected-sides change. Each of those events must
 * carry the current session's id. Its relevance answer never asks for closing.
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
public class TrialPeriodEndsNotificationLifetimeManager : NotificationLifetimeManagerBase
{
    [ImportingConstructor]
    public TrialPeriodEndsNotificationLifetimeManager(
        Lazy<INotificationTokensProvider> notificationTokensProvider, Lazy<IFittingSupport> fittingSupport,
        Lazy<IEventAggregator> eventAggregator, Lazy<INotificationService> notificationService) :
        base(notificationTokensProvider, fittingSupport, eventAggregator, notificationService)
    {
    }

    protected override Guid NotificationToken => NotificationTokensProvider.TrialPeriodEndsToken;

    protected override void RegisterClosingEvents()
    {
        CloseOn<SessionClosedEvent>(e => e.FittingSessionId == FittingSupport.SessionId);
        // A change to the trial period in this session removes the now outdated notice.
        CloseOn<TrialPeriodChangedEvent>(e => e.FittingSessionId == FittingSupport.SessionId);
        CloseOn<ConnectedSidesChangedEvent>(e => e.FittingSessionId == FittingSupport.SessionId);
    }

    /// <summary>
    /// Always false; closing relies only on the three session-filtered events.
    /// </summary>
    protected override bool ShouldCloseNotification() => false;
}
