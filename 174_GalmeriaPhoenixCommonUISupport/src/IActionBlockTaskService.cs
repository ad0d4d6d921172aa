using System;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Service that is responsible for TPL Action operations.
    /// </summary>
    public interface IActionBlockTaskService
    {
        /// <summary>
        /// Method that posts a task that needs to be handled.
        /// The task is posted as a delegate, that should accept no arguments.
        /// </summary>
        /// <param name="item">Item that represents a delegate function that should accept no arguments.</param>
        /// <returns>True when the task was posted otherwise false.</returns>
        bool Post(Func<Task> item);

        /// <summary>
        /// Completes the adding of a message to the target <see cref="T:System.Threading.Tasks.Dataflow.IDataflowBlock" />, which informs the target
        /// and potentially a source that no further messages will be posted to the target.
        /// </summary>
        void Complete();
    }
}
