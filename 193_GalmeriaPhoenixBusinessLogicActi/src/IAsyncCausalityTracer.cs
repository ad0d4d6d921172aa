using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.ActionQueue {
    /// <summary>
    /// Tracer that is used to let implementors track causality of asynchronous queues. This
    /// unfortunately information necessary to track causality that is not otherwise available
    /// in .NET due to limitations in the .NET framework. This would not otherwise be enabled.
    /// </summary>
    public interface IAsyncCausalityTracer {
        /// <summary>
        /// Notifies the implementor that a task was created. Should be called
        /// immediately after a task instance is created.
        /// </summary>
        /// <param name="task">The task that was created.</param>
        void LogTaskCreation(Task task);

        /// <summary>
        /// Notifies the implementor that a task completed. Should be called
        /// immediately before task is returned from its last operation.
        /// </summary>
        /// <param name="task">The task that is completing.</param>
        void LogTaskCompletion(Task task);

        /// <summary>
        /// Notifies the implementor that a manual task continuation was created. Should be called
        /// immediately after an outer task has setup its continuation on the given Task.
        /// </summary>
        void LogManualTaskContinuation(Task outerTask, Task innerTask);
    }
}
