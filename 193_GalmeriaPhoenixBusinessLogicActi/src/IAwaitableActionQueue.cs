using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.ActionQueue {
    /// <summary>
    /// Unlike IActionQueue, these return tasks rather than tokens, so failures and results reach
    /// the caller through await.
    /// </summary>
    public interface IAwaitableActionQueue {
        /// <summary>
        /// Queues a an action and awaits until it can complete.
        /// </summary>
        Task QueueAwaitableAction(string context, Action action, [CallerMemberName] string callerName = null);

        /// <summary>
        /// Queues a function that returns a result, and awaits until it completes.
        /// </summary>
        Task<TResult> QueueAwaitableFunction<TResult>(string context, Func<TResult> func, [CallerMemberName] string callerName = null);
    }
}
