/*
 * Decides when the high-power hazard notification should close. It reuses the shared hazard
 * lifetime base and supplies three things: the high-power token, the events that close the
 * notification or trigger a relevance check, and a hazard test based on the validator's high-power
 * warning level. The constructor takes its services in a different order from the earmould
 * manager, but it passes them to the base in the same order. When editing, the base parameter
 * order is therefore what matters. It is exported as non-singleton.
 */
using System;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
// using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManagerInterface;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.NotificationCenter;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Notifications;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Notifications;

[Export(typeof(INotificationLifetimeManager), IsSingleton = false)]
public class HighPowerNotificationLifetimeManager : HazardNotificationLifetimeManagerBase
{
    [ImportingConstructor]
    public HighPowerNotificationLifetimeManager(
        Lazy<INotificationTokensProvider> notificationTokensProvider,
        Lazy<IInstrumentHazardsWarningValidator> instrumentHazardsWarningValidator,
        Lazy<IClinicalDataManager> clinicalDataManager, Lazy<IFittingSupport> fittingSupport, Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
        Lazy<IEventAggregator> eventAggregator,
        Lazy<INotificationService> notificationService, Lazy<ICROSSupport> crosSupport)
        : base(notificationTokensProvider, fittingSupport, eventAggregator, notificationService, instrumentHazardsWarningValidator,
            clinicalDataManager, instrumentSelectionManager, crosSupport)
    {
    }

    /// <summary>
    /// High-power token, taken from the tokens provider on each read.
    /// </summary>
    protected override Guid NotificationToken => NotificationTokensProvider.HighPowerToken;


    protected override void RegisterClosingEvents()
    {
        // The unfiltered validity-check request reacts to such events from every session. The two
        // filtered relevance triggers and the session-close event are limited to the current
        // FittingSupport.SessionId.
        CloseIfNotRelevantOn<InstrumentHazardWarningsValidityCheckRequestedEvent>();
        CloseIfNotRelevantOn<ClientAgeChangedEvent>(e => e.FittingSessionId == FittingSupport.SessionId);
        CloseIfNotRelevantOn<UiConnectFlowCompletedEvent>(e => e.FittingSessionId == FittingSupport.SessionId);
        CloseOn<SessionClosedEvent>(e => e.FittingSessionId == FittingSupport.SessionId);
    }

    /// <summary>
    /// A warning counts as a hazard whenever the validator reports any warning other than
    /// HighPowerHazardWarning.None.
    /// </summary>
    protected override bool IsHazard(
        IInstrumentHazardsWarningValidator validator, InstrumentKey[] instrumentKeys, bool childSafetyApplicable, bool hasCros)
        => validator.HighPowerHazardWarning(instrumentKeys, childSafetyApplicable) != HighPowerHazardWarning.None;
}
