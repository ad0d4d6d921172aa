using System;

namespace Galmeria.Phoenix.BusinessLogic.ActionQueue {
    /// <summary>
    /// Used to report asynchronous errors back to the user.
    /// </summary>
    public interface IActionQueueCallback {
        /// <summary>
        /// Called if an asynchronous operation fails on an unhandled exception.
        /// </summary>
        /// <param name="context">The context of the action leading to the exception.</param>
        /// <param name="exception">The unhandled exception.</param>
        void UnhandledException(string context, Exception exception);
    }
}
