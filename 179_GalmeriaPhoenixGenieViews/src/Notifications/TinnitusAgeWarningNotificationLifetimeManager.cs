/*
 * Controls the lifetime of the tinnitus age warning notification. It closes when the current
 * session closes. A client age change in this session triggers a relevance check, and that check
 * reports the notification as closable once the clinical data marks the session's client as an
 * adult.
 */
using System;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.NotificationCenter;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Notifications;
using Galmeria.Phoenix.Composition;


namespace Galmeria.Phoenix.GenieViews.Notifications;

[Export(typeof(INotificationLifetimeManager), IsSingleton = true)]
public class TinnitusAgeWarningNotificationLifetimeManager : NotificationLifetimeManagerBase
{
    /// <summary>
    /// Resolved only when ShouldCloseNotification reads Value, not at construction.
    /// </summary>
    private Lazy<IClinicalDataManager> clinicalDataManager;

    [ImportingConstructor]
    public TinnitusAgeWarningNotificationLifetimeManager(
        Lazy<INotificationTokensProvider> notificationTokensProvider, Lazy<IFittingSupport> fittingSupport,
        Lazy<IEventAggregator> eventAggregator, Lazy<INotificationService> notificationService, Lazy<IClinicalDataManager> clinicalDataManager
        ) :
        base(notificationTokensProvider, fittingSupport, eventAggregator, notificationService)
    {
        this.clinicalDataManager = clinicalDataManager;
    }

    protected override Guid NotificationToken => NotificationTokensProvider.TinnitusAgeWarning;


    protected override void RegisterClosingEvents()
    {
        CloseOn<SessionClosedEvent>(e => e.FittingSessionId == FittingSupport.SessionId);
        // Only age changes for the current session trigger the check.
        CloseIfNotRelevantOn<ClientAgeChangedEvent>(e => e.FittingSessionId == FittingSupport.SessionId);
    }

    /// <summary>
    /// Reads IsAdult for the current session at call time, so the answer follows whatever age the
    /// clinical data holds at that moment.
    /// </summary>
    protected override bool ShouldCloseNotification()
        => clinicalDataManager.Value.IsAdult(FittingSupport.SessionId);
}
