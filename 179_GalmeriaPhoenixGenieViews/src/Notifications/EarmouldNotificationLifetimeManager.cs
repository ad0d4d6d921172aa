/*
 * Decides when the earmould hazard notification should close, building on the shared hazard
 * lifetime base by supplying its token, the events that close it or trigger a relevance check, and
 * its hazard test. The constructor passes every injected service straight to the base, which
 * exposes NotificationTokensProvider and FittingSupport used here. It is exported as
 * non-singleton, so each import gets its own instance.
 */
using System;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.NotificationCenter;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Notifications;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Notifications;

[Export(typeof(INotificationLifetimeManager), IsSingleton = false)]
public class EarmouldNotificationLifetimeManager : HazardNotificationLifetimeManagerBase
{
    [ImportingConstructor]
    public EarmouldNotificationLifetimeManager(
        Lazy<INotificationTokensProvider> notificationTokensProvider, Lazy<IFittingSupport> fittingSupport,
        Lazy<IEventAggregator> eventAggregator, Lazy<INotificationService> notificationService,
        Lazy<IInstrumentHazardsWarningValidator> instrumentHazardsWarningValidator,
        Lazy<IClinicalDataManager> clinicalDataManager, Lazy<IInstrumentSelectionManager> instrumentSelectionManager, Lazy<ICROSSupport> crosSupport)
        : base(notificationTokensProvider, fittingSupport, eventAggregator, notificationService, instrumentHazardsWarningValidator,
            clinicalDataManager, instrumentSelectionManager,crosSupport)
    {
    }

    /// <summary>
    /// Earmould token, read from the lazily resolved tokens provider each time the property is
    /// read.
    /// </summary>
    protected override Guid NotificationToken => NotificationTokensProvider.EarmouldToken;

    protected override void RegisterClosingEvents()
    {
        // The validity-check request has no filter, so such an event from any session triggers the
        // check. The age-change and connect-flow events count only when their FittingSessionId
        // equals the current session's id.
        CloseIfNotRelevantOn<InstrumentHazardWarningsValidityCheckRequestedEvent>();
        CloseIfNotRelevantOn<ClientAgeChangedEvent>(e => e.FittingSessionId == FittingSupport.SessionId);
        CloseIfNotRelevantOn<UiConnectFlowCompletedEvent>(e => e.FittingSessionId == FittingSupport.SessionId);
        CloseOn<SessionClosedEvent>(e => e.FittingSessionId == FittingSupport.SessionId);
    }

    /// <summary>
    /// Only the instrument keys and the child-safety flag reach the validator's earmould check;
    /// hasCros is part of the base signature but is not consulted here.
    /// </summary>
    protected override bool IsHazard(
        IInstrumentHazardsWarningValidator validator, InstrumentKey[] instrumentKeys, bool childSafetyApplicable, bool hasCros) 
        => validator.IsEarmouldHazard(instrumentKeys, childSafetyApplicable);
}
