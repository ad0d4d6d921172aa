using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Responsible for conflict handlers handling.
    /// </summary>
    public interface IConnectionConflictHandlersManager
    {
        /// <summary>
        /// Registers a new handler in chain of responsibility.
        /// </summary>
        /// <param name="handler"><see cref="IConnectionConflictHandler"/></param>
        void Register(IConnectionConflictHandler handler);

        /// <summary>
        /// Unregisters a handler and terminates it from chain of responsibility.
        /// </summary>
        /// <param name="handler"><see cref="IConnectionConflictHandler"/></param>
        void Unregister(IConnectionConflictHandler handler);

        /// <summary>
        /// Instructs a manager to find suiting handler and pass a conflict to it.
        /// </summary>
        /// <param name="conflict">A conflict to handle.</param>
        bool TryHandleConflict(ConnectConflictType conflict);
    }
}
