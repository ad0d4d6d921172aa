/*
 * Keeps the application's conditions and business-logic event handlers tied to the current fitting
 * context. Initialize subscribes to context changes on the main thread and hands every handler and
 * condition a delegate that reads the current context when called. On each context change the
 * conditions are locked while a per-client session id is reused or created, the session is started
 * and the context is rewritten with that id. The conditions are then unlocked and invalidated, and
 * a refresh of application state transitions is published. InvalidateCache runs the same
 * invalidate-and-publish step, but only for the current session.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(BusinessLogicConditions))]
    internal class BusinessLogicConditions
    {
        private readonly IPhoenixVersion phoenixVersion;
        private readonly IFittingContextController contextController;
        private readonly ISessionManager sessionManager;
        private readonly IEventAggregator eventAggregator;
        private readonly ICondition[] allConditions;
        private readonly IBusinessLogicEventHandler[] eventHandlers;
        /// <summary>
        /// Maps each client to the session id generated for it, so switching back to a client
        /// reuses the same id; nothing in this class removes entries.
        /// </summary>
        private readonly Dictionary<OfficeClientId, string> activeSessions = new Dictionary<OfficeClientId, string>();
        private readonly IQueryFeatureTogglesConfiguration featureToggles;

        [ImportingConstructor]
        public BusinessLogicConditions(IPhoenixVersion phoenixVersion,
            IFittingContextController contextController,
            ISessionManager sessionManager,
            IEventAggregator eventAggregator,
            ICondition[] allConditions,
            IBusinessLogicEventHandler[] eventHandlers,
            IQueryFeatureTogglesConfiguration featureToggles)
        {
            this.phoenixVersion = phoenixVersion;
            this.contextController = contextController;
            this.sessionManager = sessionManager;
            this.eventAggregator = eventAggregator;
            this.allConditions = allConditions;
            this.eventHandlers = eventHandlers;
            this.featureToggles = featureToggles;
        }

        public void Initialize()
        {
            eventAggregator.Subscribe<FittingContextChangedEvent>(OnFittingContextChanged, EventThread.MainThread);

            foreach (var handler in eventHandlers)
            {
                // A delegate rather than a snapshot, so handlers and conditions always read
                // whatever context is current when they evaluate.
                handler.Initialize(() => contextController.GetCurrentContext());
            }

            foreach (var condition in allConditions)
            {
                condition.Register(() => contextController.GetCurrentContext());
            }
        }

        private void OnFittingContextChanged(FittingContextChangedEvent ev)
        {
            FittingContext newContext = ev.Context;

            // Conditions stay locked while the session and context are being switched and are
            // unlocked before they are invalidated.
            LockConditions();
            // A context with no client or no fitting session id skips session handling but still
            // triggers the refresh below.
            if (newContext?.ClientId != null && !string.IsNullOrEmpty(newContext.FittingSessionId))
            {
                string sessionId = null;
                if (activeSessions.ContainsKey(newContext.ClientId))
                {
                    sessionId = activeSessions[newContext.ClientId];
                }
                // Only generated GUID strings are stored, so null here means the client has no
                // entry yet.
                if (sessionId == null)
                {
                    sessionId = Guid.NewGuid().ToString();
                    activeSessions[newContext.ClientId] = sessionId;
                }

                SetNewContext(newContext, sessionId);
            }
            UnlockConditions();

            ForceRefreshStateTransitions();
        }

        private void SetNewContext(FittingContext context, string sessionId)
        {
            sessionManager.StartFittingSession(sessionId, context.OfficeConnection.ToString(), phoenixVersion.Version);

            // When the incoming session id differs from the per-client id, medium connection and
            // detection data are moved between the two ids, and the context is republished with
            // the per-client id. If that republish raises another context change, the ids then
            // match and this branch is skipped.
            if (context.FittingSessionId != sessionId)
            {
                sessionManager.TransferMediumConnection(sessionId, context.FittingSessionId);
                sessionManager.TransferCommunicationMediumDetectionData(context.FittingSessionId, sessionId);
                contextController.SetNewContext(context.WithFittingSessionId(sessionId));
            }
        }

        /// <summary>
        /// Requests for any session other than the current one are ignored.
        /// </summary>
        public void InvalidateCache(string fittingSessionId)
        {
            FittingContext current = contextController.GetCurrentContext();
            if (fittingSessionId == current.FittingSessionId)
                ForceRefreshStateTransitions();
        }

        private void ForceRefreshStateTransitions()
        {
            foreach (var condition in allConditions)
            {
                condition.Invalidate();
            }

            RefreshApplicationStateTransitions();
        }

        private void LockConditions()
        {
            foreach (var condition in allConditions)
            {
                condition.Lock();
            }
        }

        private void UnlockConditions()
        {
            foreach (var condition in allConditions)
            {
                condition.Unlock();
            }
        }

        private void RefreshApplicationStateTransitions()
        {
            eventAggregator.Publish(new ApplicationStateTransitionsRefreshSuggestedEvent());
        }
    }
}
