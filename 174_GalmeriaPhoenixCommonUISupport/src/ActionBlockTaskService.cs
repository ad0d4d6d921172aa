/*
 * Runs posted asynchronous delegates one at a time in posting order: Post queues each on an
 * ActionBlock with default options, whose handler Process invokes and awaits it before the next
 * starts. Complete stops intake, while queued delegates still run.
 */
using System;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Implements the <see cref="IActionBlockTaskService"/>.
    /// </summary>
    [Export(typeof(IActionBlockTaskService))]
    public class ActionBlockTaskService : IActionBlockTaskService
    {
        private readonly ActionBlock<Func<Task>> actionBlock = new ActionBlock<Func<Task>>(Process);

        /// <summary>
        /// Creates a new instance of <see cref="ActionBlockTaskService"/>.
        /// </summary>
        [ImportingConstructor]
        public ActionBlockTaskService()
        {
        }

        /// <inheritdoc/>
        public bool Post(Func<Task> item)
        {
            // Returns false once the block has been completed or faulted and declines items.
            return this.actionBlock.Post(item);
        }

        /// <inheritdoc/>
        public void Complete()
        {
            this.actionBlock.Complete();
        }

        private static async Task Process(Func<Task> action)
        {
            await action.Invoke();
        }
    }
}
