/*
 * Holds the fitting session id that remote assistance uses to filter session-specific events. It
 * watches remote assistance state changes: entering OffState clears the id, and entering
 * BeforeLoggedInState captures the session id from the fitting session provider, but only when
 * none is held yet. The first BeforeLoggedInState after an off period therefore fixes the id until
 * remote assistance is turned off again.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController.States;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.RemoteAssistance.FittingSessionId
{
    [Export(typeof(IRemoteAssistanceFittingSessionIdProvider), typeof(IPhoenixModule), IsSingleton = true)]
    public class RemoteAssistanceFittingSessionIdModule : Module, IRemoteAssistanceFittingSessionIdProvider
    {
        private readonly Lazy<IProvideFittingSession> provideFittingSession;

        public string FittingSessionId { get; private set; }

        [ImportingConstructor]
        public RemoteAssistanceFittingSessionIdModule(Lazy<IProvideFittingSession> provideFittingSession, IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
            this.provideFittingSession = provideFittingSession;
        }

        public override void Initialize()
        {
            SubscribeToEvent<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChangedEvent, EventThread.Posted);
        }

        /// <summary>
        /// The off check runs first, so after Off the id is null and the next BeforeLoggedInState
        /// captures it afresh.
        /// </summary>
        private void OnRemoteAssistanceStateChangedEvent(RemoteAssistanceStateChangedEvent e)
        {
            if (e.NewState is OffState)
            {
                FittingSessionId = null;
            }

            // The null check keeps the first captured id; for example, entering
            // BeforeLoggedInState twice without passing through OffState leaves the original id
            // unchanged.
            if (e.NewState is BeforeLoggedInState && FittingSessionId == null)
            {
                FittingSessionId = provideFittingSession.Value.SessionId;
            }
        }
    }
}
