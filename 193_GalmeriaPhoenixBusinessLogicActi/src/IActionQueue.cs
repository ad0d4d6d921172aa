using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.ActionQueue {
    /// <summary>
    /// Simple action queue that allows SE to emulate thread-like behavior
    /// with the TaskScheduler. It queues actions on the given context, and returns
    /// a token that can be checked for errors as well as to wait for the action
    /// to complete. The queue runs on a game tick.
    /// </summary>
    public interface IActionQueue {
        /// <summary>
        /// Queues an action in the given context. The callerName parameter is automatically
        /// determined by .NET and is not intended to be used by user code.
        /// </summary>
        /// <param name="context">The context to queue the action in.</param>
        /// <param name="action">The action to queue.</param>
        /// <param name="callerName">The function that called this one. Automatically filled in by .NET.</param>
        /// <returns>A token indicating state of queued action.</returns>
        IActionToken QueueAction(string context, Action action, [CallerMemberName] string callerName = null);

        /// <summary>
        /// Takes an action, with a priority attribute on the alling method, and queues it on its higher priority queue.
        /// </summary>
        /// <param name="context">Context in which to execute</param>
        /// <param name="action">Action to execute</param>
        /// <param name="callerName">Name that called this action. Automatically filled in by .NET.</param>
        IActionToken QueuePriorityAction(string context, Action action, [CallerMemberName] string callerName = null);

        /// <summary>
        /// Queues an async function for execution. Note that not all operations performed by the
        /// asynchronous operation will be confined to the context on which it's place. Instead,
        /// it should be used for situations where a small number of statements need to be executed
        /// in the context before returning. Think copying something out of shared memory to a
        /// different process and then processing the results later.
        /// </summary>
        /// <param name="context">The context to queue the action in.</param>
        /// <param name="action">The action to queue.</param>
        /// <param name="callerName">The function that called this one. Automatically filled in by .NET.</param>
        /// <returns>A token indicating state of queued action.</returns>
        IActionToken QueueAsyncAction(string context, Func<Task> action, [CallerMemberName] string callerName = null);

        /// <summary>
        /// Same as QueuedAsyncAction, but with higher priority.
        /// </summary>
        IActionToken QueuePriorityAsyncAction(string context, Func<Task> action, [CallerMemberName] string callerName = null);

        /// <summary>
        /// Queues a yieldable asynchronous action for execution. Yieldable actions
        /// serve a specific subset of situations where operations can't really
        /// proceed in parallel. Examples of yieldable actions would be parallel writes
        /// to the same file, where each operation opens a file and other operations
        /// have to be temporarily blocked while that operation is going on.
        /// </summary>
        /// <param name="context">The context to queue the action in.</param>
        /// <param name="action">The action to queue.</param>
        /// <param name="callerName">The function that called this one. Automatically filled in by .NET.</param>
        /// <returns>A token indicating state of queued action.</returns>
        IActionToken QueueYieldableAsyncAction(string context, Func<IQueueExclusivityContext, Task> action, [CallerMemberName] string callerName = null);

        /// <summary>
        /// Invokes a completely independent background task, which operates in a completely separate context, instead of
        /// the queue's context. For example, it can queue an event in the queue context, and the process that event in
        /// in its own context, instead of the queue's context. This allows for true parallellism, while it will still be
        /// penalized as though it were queue executing.
        /// </summary>
        void InvokeBackgroundAction(string context, Func<IAwaitableActionQueue, Task> action, [CallerMemberName] string callerName = null);

        /// <summary>
        /// Queues an action in the given context that will set the value of the result on the returned
        /// token. The callerName parameter is automatically determined by .NET and is not intended
        /// to be used by user code.
        /// </summary>
        /// <typeparam name="T">The type of the token result.</typeparam>
        /// <param name="context">The context to queue the action in.</param>
        /// <param name="func">The function to queue.</param>
        /// <param name="callerName">The function that called this one. Automatically filled in by .NET.</param>
        /// <returns>A token indicating state of queued action.</returns>
        IFunctionToken<T> QueueFunction<T>(string context, Func<T> func, [CallerMemberName] string callerName = null);

        /// <summary>
        /// Same as normal QueueFunction, but with higher priority.
        /// </summary>
        IFunctionToken<T> QueuePriorityFunction<T>(string context, Func<T> func, [CallerMemberName] string callerName = null);

        /// <summary>
        /// Cancels all the actions in the given context. An ActionCanceledException
        /// will be thrown when tokens are waited on or queried for IsFinished. If some
        /// of the actions that were canceled are already processing, their cancellation
        /// will not occur until after they return.
        /// </summary>
        /// <param name="context">The context to clear.</param>
        void CancelAll(string context);

        /// <summary>
        /// Indicates if the action queue for the given context is empty. SE's game queue runs in the background, so using
        /// this function may or may not produce useful results.
        /// </summary>
        bool IsQueueEmpty(string context);

        /// <summary>
        /// Stop processing events on the queue.
        /// </summary>
        void Stop();

        /// <summary>
        /// Registers a callback for exceptions during asynchronous operations in the queue.
        /// </summary>
        /// <param name="callback">The callback.</param>
        void Register(IActionQueueCallback callback);

        /// <summary>
        /// Unregisters a callback for exceptions during asynchronous operations in the queue.
        /// </summary>
        /// <param name="callback">The callback.</param>
        void Unregister(IActionQueueCallback callback);

        /// <summary>
        /// Blocks the current thread until all previously queued actions complete. Note that
        /// in some situations, actions might be queued asynchronously. Also note that it is
        /// strongly advised not to call this function from the queue's context.
        /// </summary>
        /// <param name="context">The context to wait on.</param>
        void WaitForPendingActions(string context);

        /// <summary>
        /// Waits for all previously queued actions to complete. Has the same caveats as WaitForPendingActions.
        /// </summary>
        Task WaitForPendingActionsAsync(string context);

        /// <summary>
        /// Closes the pool of ActionTokens for the given context, destryoing them. This is useful to prevent
        /// memory leaks from never-ending contexts. QueuePriorityFunction can be called after this and it will
        /// recreate the action pool, at the cost of allocation time.
        /// </summary>
        void CloseActionPool(string context);
    }
}
