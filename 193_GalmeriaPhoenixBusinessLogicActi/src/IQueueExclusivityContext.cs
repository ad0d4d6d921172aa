using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.ActionQueue {
    /// <summary>
    /// Context hinting at how exclusive to the parent queue a yieldable action is.
    /// Use Release() to release the queue for other execution (like if a wait
    /// operation is being done), and Acquire() to reacquire it, guaranteeing
    /// exclusivity to the parent.
    /// </summary>
    public interface IQueueExclusivityContext {
        /// <summary>
        /// Name of the queue context that Release and Acquire act on.
        /// </summary>
        string Context { get; }

        /// <summary>
        /// Release the queue for other execution. The current operation should
        /// make almost no progress in its context while waiting on the returned
        /// task, or the parent queue will make an exclusive operation out of it,
        /// and not allow interleaved actions.
        /// </summary>
        Task Release();

        /// <summary>
        /// Attempt to reacquire the queue. Returns a task that will be active once
        /// the queue has been reasquired and the operation may continue execution
        /// exclusively.
        /// </summary>
        Task Acquire();
    }
}
