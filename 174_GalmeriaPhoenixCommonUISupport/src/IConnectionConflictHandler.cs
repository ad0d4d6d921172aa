using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Abstract connect conflict handler exporting for custom UI needs.
    /// </summary>
    public interface IConnectionConflictHandler
    {
        /// <summary>
        /// Gets an indication if the handler is capable to handle conflict.
        /// If so - it takes a responsibility to handle conflict type and creates transaction to others.
        /// </summary>
        /// <param name="type"> A conflictic type.</param>
        /// <returns><see cref="bool"/> true when conflic handled, false otherwise.</returns>
        bool TryHandle(ConnectConflictType type);

        /// <summary>
        /// Register a handler for futher conflict processing.
        /// </summary>
        void Register();

        /// <summary>
        /// Unregister a conflict handler.
        /// </summary>
        void Unregister();
    }
}
