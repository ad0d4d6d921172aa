/*
 * Reacts to new-audiogram events by deciding whether to suggest represcription and whether to ask
 * for In-Situ confirmation. Initialize stores the fitting-context accessor and subscribes OnEvent.
 * Before the lock, OnEventReceivedPreLock records a usage event for office-sourced audiograms on a
 * fully loaded session. ProcessEvent then runs under a private lock: it reads the session summary,
 * the latest office audiogram and whether the ACT counts as changed, runs the represcription step
 * and then the In-Situ step, and always finishes by raising a handled notification. Initialize
 * must run before any event, because currentContext is invoked without a null check.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.BusinessLogicOrchestrator;
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.EventHandlers
{
    [Export(typeof(IBusinessLogicEventHandler), IsSingleton = true)]
    [Export(typeof(ILockableOfficeHandler), IsSingleton = true)]
    public class NewAudiogramOrActHandler : NoahEventHandlerBase<NewAudiogramAvailableEvent>, IBusinessLogicEventHandler
    {
        /// <summary>
        /// Serializes ProcessEvent, so two events cannot interleave their session reads, the
        /// UseLatestAudiogram call and the notifications they raise.
        /// </summary>
        private readonly object lockObject = new object();
        private readonly Lazy<IApplicationUsageLogging> applicationUsageLogging;
        private readonly Lazy<ISessionManager> sessionManager;
        private readonly Lazy<IClinicalDataManager> clinicalDataManager;
        private readonly Lazy<IOfficeClientManager> officeClientManager;
        private readonly Lazy<INoahEventHandlerSupport> noahEventHandlerSupport;
        private readonly Lazy<IBusinessLogicOrchestrator> businessLogicOrchestrator;
        private readonly Lazy<IAudiogramConfirmationService> audiogramConfirmationService;
        private readonly Lazy<INewAudiogramInSituSupport> inSituSupport;
        /// <summary>
        /// Assigned only in Initialize. Until then it is null, and calling it in either event
        /// method throws NullReferenceException.
        /// </summary>
        private Func<FittingContext> currentContext;

        [ImportingConstructor]
        public NewAudiogramOrActHandler(
            Lazy<ISessionManager> sessionManager,
            Lazy<IClinicalDataManager> clinicalDataManager,
            Lazy<INewAudiogramInSituSupport> inSituSupport,
            Lazy<IOfficeClientManager> officeClientManager,
            Lazy<INoahEventHandlerSupport> noahEventHandlerSupport,
            Lazy<IBusinessLogicOrchestrator> businessLogicOrchestrator,
            Lazy<IAudiogramConfirmationService> audiogramConfirmationService,
            Lazy<IApplicationUsageLogging> applicationUsageLogging,
            ILogging<NewAudiogramOrActHandler> logging = null)
            : base(logging)
        {
            this.applicationUsageLogging = applicationUsageLogging;
            this.sessionManager = sessionManager;
            this.clinicalDataManager = clinicalDataManager;
            this.inSituSupport = inSituSupport;
            this.officeClientManager = officeClientManager;
            this.noahEventHandlerSupport = noahEventHandlerSupport;
            this.businessLogicOrchestrator = businessLogicOrchestrator;
            this.audiogramConfirmationService = audiogramConfirmationService;
        }
        
        public override LockableOfficePriority LockableOfficePriority => LockableOfficePriority.Normal;
        protected override NoahEventType EventType => NoahEventType.NewAudiogramAvailable;

        public void Initialize(Func<FittingContext> fittingContext)
        {
            this.currentContext = fittingContext;
            // Subscribes through the Noah support service rather than an event aggregator, passing
            // the base class's OnEvent as the callback.
            this.noahEventHandlerSupport.Value.Subscribe<NewAudiogramAvailableEvent>(typeof(NewAudiogramAvailableEvent), this.OnEvent);
        }

        protected override void OnEventReceivedPreLock(NewAudiogramAvailableEvent newAudiogramAvailableEvent)
        {
            // Logging may be null because the constructor's logging parameter defaults to null; a
            // null resource in a using statement is allowed, so no sensor is created then.
            using (this.Logging?.CreatePerformanceSensor("NewAudiogramNoahEvent"))
            {
                string fittingSessionId = this.currentContext().FittingSessionId;
                var sessionSummary = this.sessionManager.Value.GetSessionSummary(fittingSessionId);

                // Only office-sourced audiograms are tracked, and only once the session is fully
                // loaded.
                if (newAudiogramAvailableEvent.IsFromOffice && sessionSummary.IsLoadComplete)
                {
                    this.LogAudiogramChanged(newAudiogramAvailableEvent);
                }
            }
        }

        protected override void ProcessEvent(NewAudiogramAvailableEvent newAudiogramAvailableEvent)
        {
            lock (this.lockObject)
            {
                using (this.Log().CreatePerformanceSensor("ProcessNewAudiogramAvailableEvent", nameof(NewAudiogramOrActHandler) + "." + nameof(ProcessEvent)))
                {
                    string fittingSessionId = this.currentContext().FittingSessionId;
                    this.Log().Debug(nameof(NewAudiogramOrActHandler) + "." + nameof(ProcessEvent) + " started.");

                    SessionSummary sessionSummary = this.sessionManager.Value.GetSessionSummary(fittingSessionId);
                    // The audiogram flag is taken from the event as is, while the ACT flag below
                    // is first filtered by the personalization method.
                    bool isAudiogramImpacted = newAudiogramAvailableEvent.AudiogramChanged;
                    // This can be null. HandleNewAudiogram reads its Id with ?. so a missing
                    // audiogram compares as a null id.
                    OfficeAudiogramData latestOfficeAudiogram = this.officeClientManager.Value.LoadLatestAudiogram(newAudiogramAvailableEvent.ClientId);
                    bool isActImpacted = this.IsActImpacted(fittingSessionId, newAudiogramAvailableEvent);

                    // Represcription is handled before the In-Situ confirmation. Either step may
                    // return early without affecting the other.
                    this.HandleNewAudiogram(sessionSummary, newAudiogramAvailableEvent, latestOfficeAudiogram, isAudiogramImpacted, isActImpacted);
                    this.HandleInSituConfirmation(sessionSummary, newAudiogramAvailableEvent, isAudiogramImpacted);

                    // Raised on every path through ProcessEvent, including when both steps
                    // returned early, so listeners always receive both flags.
                    this.noahEventHandlerSupport.Value.RaiseNewAudiogramHandled(newAudiogramAvailableEvent.ClientId, isAudiogramImpacted, isActImpacted);
                    this.Log().Debug(nameof(NewAudiogramOrActHandler) + "." + nameof(ProcessEvent) + " finished.");
                }
            }
        }

        private void LogAudiogramChanged(NewAudiogramAvailableEvent newAudiogramAvailableEvent)
        {
            // ReceivedWhileEventProcessingLocked records the base class's Locked state at the
            // moment the event arrived.
            this.applicationUsageLogging?.Value.TrackEvent(new UsageLogging.NoahAudiogramDataChangedEvent
            {
                ActChanged = newAudiogramAvailableEvent.ActChanged,
                IsNewAudiogramDifferentThanInSession = newAudiogramAvailableEvent.AudiogramChanged,
                ReceivedWhileEventProcessingLocked = this.Locked
            });
        }

        private void HandleNewAudiogram(SessionSummary sessionSummary, NewAudiogramAvailableEvent newAudiogramAvailableEvent, OfficeAudiogramData latestOfficeAudiogram,
            bool isAudiogramImpacted, bool isActImpacted)
        {
            // This early return also skips UseLatestAudiogram, so a session that is still loading
            // keeps its current audiogram.
            if (!sessionSummary.IsLoadComplete)
            {
                this.Log().Debug("Skipping represcription - session not fully loaded");
                return;
            }

            string fittingSessionId = sessionSummary.SessionId;
            // Because of short-circuit evaluation, the user is asked to confirm only when the
            // session's active audiogram id differs from the latest one. If both ids are null,
            // useLatest is true without a prompt.
            bool useLatest = this.sessionManager.Value.GetActiveOfficeAudiogramId(fittingSessionId) == latestOfficeAudiogram?.Id
                             || this.audiogramConfirmationService.Value.ConfirmUseLatestAudiogram();

            // Computed before UseLatestAudiogram runs, and it receives the useLatest answer so the
            // orchestrator can take the user's choice into account.
            StrictSide[] sidesToReprescribe = this.GetSidesToReprescribe(fittingSessionId, newAudiogramAvailableEvent, isActImpacted, useLatest);
            // Runs whenever the session is fully loaded, whether or not any sides end up
            // represcribed.
            this.sessionManager.Value.UseLatestAudiogram(fittingSessionId);
            
            // Both null and empty arrays mean there is nothing to represcribe, and no suggestion
            // is raised.
            if ((sidesToReprescribe == null || !sidesToReprescribe.Any()))
            {
                // this means we have an ACT and audiograms are unchanged or same as current client selection which has been confirmed by user to be continued even with new ACT - there is nothing to represcribe
                this.Log().Debug("Skipping represcription - no sides to represcribe");
                return;
            }

            // The audiogram suggestion takes precedence and also reports whether the ACT was
            // impacted. If the user declined the latest audiogram or In-Situ is in use, control
            // falls to the ACT branch. For example, a changed audiogram that the user declined
            // plus a changed ACT produces only the ACT suggestion.
            if (isAudiogramImpacted && useLatest && sidesToReprescribe != null && sidesToReprescribe.Any() && !this.inSituSupport.Value.UseInSitu(fittingSessionId))
            {
                this.Log().Debug("Suggesting to represcribe settings due to AudiogramChanged");
                this.noahEventHandlerSupport.Value.RaiseReprescriptionSuggestedDueToChangedAudiogram(fittingSessionId, sidesToReprescribe, isActImpacted, newAudiogramAvailableEvent.IsFromOffice, true);
            }
            else if (isActImpacted)
            {
                this.Log().Debug("Suggesting to represcribe settings due to ACT change");
                this.noahEventHandlerSupport.Value.RaiseReprescriptionSuggestedDueToChangedAct(fittingSessionId, sidesToReprescribe, newAudiogramAvailableEvent.IsFromOffice);
            }
        }

        private void HandleInSituConfirmation(SessionSummary sessionSummary, NewAudiogramAvailableEvent newAudiogramAvailableEvent, bool isAudiogramImpacted)
        {
            // Nothing is shown when the event's AudiogramChanged flag is false, even if the ACT
            // changed.
            if (!isAudiogramImpacted)
            {
                this.Log().Debug("Not handling the In-Situ notification - audiogram hasn't really changed");
                return;
            }

            if (sessionSummary.IsLoadComplete)
            {
                // For a loaded session, the session-level overload requires In-Situ to be in use,
                // an instrument on at least one side, and data that differs. Before the session is
                // loaded, the client-level overload only checks whether an In-Situ audiogram
                // exists for the client.
                if (this.inSituSupport.Value.ShouldInSituBeDisplayed(newAudiogramAvailableEvent, sessionSummary.SessionId))
                {
                    this.noahEventHandlerSupport.Value.RequestInSituConfirmation(newAudiogramAvailableEvent.IsFromStateMachine);
                }
            }
            else if (this.inSituSupport.Value.ShouldInSituBeDisplayed(newAudiogramAvailableEvent))
            {
                this.noahEventHandlerSupport.Value.RequestInSituConfirmation(newAudiogramAvailableEvent.IsFromStateMachine);
            }
        }

        private bool IsActImpacted(string fittingSessionId, NewAudiogramAvailableEvent newAudiogramAvailableEvent)
        {
            // The ACT counts only under Noah personalization. With any other method, an ACT change
            // is ignored here, so no ACT suggestion is raised and the handled notification reports
            // false.
            bool isNoahPersonalization = this.clinicalDataManager.Value.GetSelectedPersonalizationMethod(fittingSessionId) == PersonalizationMethod.Noah;
            return isNoahPersonalization ? newAudiogramAvailableEvent.ActChanged : false;
        }

        private StrictSide[] GetSidesToReprescribe(string fittingSessionId, NewAudiogramAvailableEvent newAudiogramAvailableEvent, bool isActImpacted, bool useLatest)
        {
            var audiogramChangedSideToReprescribe = this.businessLogicOrchestrator.Value
                .GetSidesToReprescribeDueToAudiogramChange(fittingSessionId, newAudiogramAvailableEvent.ClientId.ToString(), useLatest);
            if (isActImpacted)
            {
                // Union returns each side once. For example, an audiogram result of [Left] and an
                // ACT result of [Left, Right] give [Left, Right]. When the ACT is not impacted,
                // the audiogram result is returned unchanged, possibly null.
                return audiogramChangedSideToReprescribe
                    .Union(this.businessLogicOrchestrator.Value.GetSidesToReprescribeDueToActChange(fittingSessionId)).Distinct()
                    .ToArray();
            }
            else
            {
                return audiogramChangedSideToReprescribe;
            }
        }
    }
}
