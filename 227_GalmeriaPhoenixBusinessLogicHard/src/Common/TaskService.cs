/*
 * Runs delegates in the background through ITaskService by forwarding to Task.Run. Task.Run queues
 * the delegate on the thread pool and returns a task that finishes with the delegate's result or
 * exception.
 */
using System;
using System.Threading.Tasks;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.Common
{
    [Export(typeof(ITaskService), IsSingleton = false)]
    public class TaskService : ITaskService
    {
        [ImportingConstructor]
        public TaskService()
        {
        }

        public Task Run(Action action)
        {
            return Task.Run(action);
        }

        /// <summary>
        /// The generic overload gives back the function's return value through the Task&lt;T&gt;
        /// result.
        /// </summary>
        public Task<T> Run<T>(Func<T> func)
        {
            return Task.Run(func);
        }
    }
}
