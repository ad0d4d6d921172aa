/*
 * Forwards a request to wait for pending actions, with its context string unchanged, to the action
 * queue, adding no logic of its own, and is exported as one shared instance.
 */
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(IPendingActionExecutor), IsSingleton = true)]
    public sealed class PendingActionExecutor : IPendingActionExecutor
    {
        private readonly IActionQueue actionQueue;

        [ImportingConstructor]
        public PendingActionExecutor(IActionQueue actionQueue)
        {
            this.actionQueue = actionQueue;
        }

        public void WaitForPendingActions(string context)
        {
            actionQueue.WaitForPendingActions(context);
        }
    }
}
