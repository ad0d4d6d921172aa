/*
 * Keeps one shared, ordered list of conflict handlers and offers each conflict to them in turn,
 * stopping at the first handler whose TryHandle returns true.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.Composition;


namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(typeof(IConnectionConflictHandlersManager), IsSingleton = true)]
    public class ConnectionConflictHandlersManager : IConnectionConflictHandlersManager
    {
        private List<IConnectionConflictHandler> connectionConflictHandlers = new List<IConnectionConflictHandler>();

        public void Register(IConnectionConflictHandler handler)
        {
            connectionConflictHandlers.Insert(0,handler); // the most recently registered handler is tried first
        }

        public void Unregister(IConnectionConflictHandler handler)
        {
            connectionConflictHandlers.Remove(handler);
        }

        public bool TryHandleConflict(ConnectConflictType conflict)
        {
            // Any stops at the first true, so later handlers never see a handled conflict; with no
            // handlers registered the result is false.
            return connectionConflictHandlers.Any(a => a.TryHandle(conflict));
        }
    }
}
