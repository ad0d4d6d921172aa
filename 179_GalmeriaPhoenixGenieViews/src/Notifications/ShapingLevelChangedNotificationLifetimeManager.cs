/*
 * Controls the lifetime of the notification raised when the shaping level changes on validation.
 * It closes only when the current fitting session closes. Its relevance answer never asks for
 * closing.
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
public class ShapingLevelChangedNotificationLifetimeManager : NotificationLifetimeManagerBase
{
    [ImportingConstructor]
    public ShapingLevelChangedNotificationLifetimeManager(
        Lazy<INotificationTokensProvider> notificationTokensProvider, Lazy<IFittingSupport> fittingSupport,
        Lazy<IEventAggregator> eventAggregator, Lazy<INotificationService> notificationService) :
        base(notificationTokensProvider, fittingSupport, eventAggregator, notificationService)
    {
    }

    protected override Guid NotificationToken => NotificationTokensProvider.ShapingLevelChangedOnValidationToken;

    protected override void RegisterClosingEvents()
    {
        // these events are registered only for closing purporse
        CloseOn<SessionClosedEvent>(e => e.FittingSessionId == FittingSupport.SessionId);
    }

    /// <summary>
    /// Always false, so no relevance check closes this notification; session close is the only way
    /// out.
    /// </summary>
    protected override bool ShouldCloseNotification() => false;
}
