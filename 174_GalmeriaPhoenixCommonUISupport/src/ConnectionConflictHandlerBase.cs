/*
 * Base for connection conflict handlers: subclasses decide in TryHandle whether they deal with a
 * conflict type, while Register and Unregister add or remove the handler in the shared handlers
 * manager.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public abstract class ConnectionConflictHandlerBase : IConnectionConflictHandler
    {
        private readonly Lazy<IConnectionConflictHandlersManager> connectionConflictHandlersManager;

        public abstract bool TryHandle(ConnectConflictType type);

        public ConnectionConflictHandlerBase(Lazy<IConnectionConflictHandlersManager> connectionConflictHandlersManager)
        {
            this.connectionConflictHandlersManager = connectionConflictHandlersManager;
        }

        public virtual void Register()
        {
            // The manager is resolved here rather than in the constructor, so it is created only
            // when a handler first registers.
            connectionConflictHandlersManager.Value.Register(this);
        }

        public virtual void Unregister()
        {
            connectionConflictHandlersManager.Value.Unregister(this);
        }
    }
}
