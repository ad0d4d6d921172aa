/*
 * Closes the previously seen fitting session whenever the fitting context switches to a different
 * session id. The last id is remembered between events in a field.
 */
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using System;

namespace Galmeria.Phoenix.GenieViews
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class FittingContextChangedModule : Module
    {
        [ImportingConstructor]
        public FittingContextChangedModule(Lazy<ISessionManager> fittingSessionManager, IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
            this.fittingSessionManager = fittingSessionManager;
        }

        public override void Initialize()
        {
            SubscribeToEvent<FittingContextChangedEvent>(OnFittingContextChanged);
        }

        private void OnFittingContextChanged(FittingContextChangedEvent e)
        {
            // The first event has a null stored id, so nothing is closed. A followed by B closes
            // A, and a repeated A closes nothing. A new null or empty id still closes A, but then
            // nothing is closed on the next change.
            if (e.Context.FittingSessionId != mostRecentSessionId && !string.IsNullOrEmpty(mostRecentSessionId))
            {
                // New fitting session has been opened. We need to close the old one:
                fittingSessionManager.Value.CloseSession(mostRecentSessionId);
            }

            mostRecentSessionId = e.Context.FittingSessionId;
        }

        private readonly Lazy<ISessionManager> fittingSessionManager;
        /// <summary>
        /// Stays null until the first FittingContextChangedEvent.
        /// </summary>
        private string mostRecentSessionId;
    }
}
