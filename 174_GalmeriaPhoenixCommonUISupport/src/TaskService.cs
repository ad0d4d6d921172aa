/*
 * Forwards task scheduling and delays to Task.Run and Task.Delay, so callers can substitute
 * thread-pool work and timing through ITaskService.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Implements the <see cref="ITaskService"/>.
    /// </summary>
    [Export(typeof(ITaskService))]
    public class TaskService : ITaskService
    {
        /// <summary>
        /// Creates a new instance of <see cref="TaskService"/>.
        /// </summary>
        [ImportingConstructor]
        public TaskService()
        {
        }

        /// <inheritdoc/>
        public Task Run(Action action, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The token only prevents a start: if it is cancelled before the action runs, the task
            // ends Canceled, but a running action is not stopped.
            return Task.Run(action, cancellationToken);
        }

        /// <inheritdoc/>
        public Task Run(Action action)
        {
            // A call with just an action binds here, since C# prefers the overload that has no
            // omitted optional parameter.
            return Task.Run(action);
        }

        /// <inheritdoc/>
        public Task<T> Run<T>(Func<T> func)
        {
            return Task.Run(func);
        }

        /// <inheritdoc/>
        public Task Delay(int millisecondsDelay, CancellationToken cancellationToken)
        {
            return Task.Delay(millisecondsDelay, cancellationToken);
        }

        /// <inheritdoc/>
        public Task Delay(TimeSpan delay, CancellationToken cancellationToken)
        {
            return Task.Delay(delay, cancellationToken);
        }
    }
}
