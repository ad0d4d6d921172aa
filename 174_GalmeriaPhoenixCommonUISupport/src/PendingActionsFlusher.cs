/*
 * Before a new view is activated in "MainRegion", runs the "WaitForPendingActionsInActionQueue"
 * command for the current fitting session. View changes in any other region are ignored. The
 * session id is read at event time, not when the module is created.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(new[] { typeof(IPhoenixModule) }, IsSingleton = true)]
    internal class PendingActionsFlusher : Module
    {
        private readonly Lazy<IProvideFittingSession> provideFittingSession;
        [ImportingConstructor]
        public PendingActionsFlusher(Lazy<IProvideFittingSession> provideFittingSession, IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
            this.provideFittingSession = provideFittingSession;
        }

        public override void Initialize()
        {
            this.SubscribeToEvent<BeforeNewViewActivatedEvent>(this.OnBeforeNewViewActivatedEvent);
        }

        private void OnBeforeNewViewActivatedEvent(BeforeNewViewActivatedEvent e)
        {
            if (e.TargetRegion == "MainRegion")
            {
                this.GetCommand("WaitForPendingActionsInActionQueue").Execute(this.provideFittingSession.Value.SessionId);
            }
        }
    }
}
