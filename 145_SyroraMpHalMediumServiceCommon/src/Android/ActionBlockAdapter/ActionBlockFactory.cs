/*
 * Builds IActionBlock adapters over TPL Dataflow ActionBlock that carry the poster's logging scope
 * to the worker thread. Post reads the current scope from the logger, or uses the default value
 * when there is no logger, and queues it together with the item. The block's delegate then
 * reapplies that scope around the user action. As a result, log output written by the action keeps
 * the poster's context even though it runs on a pool thread.
 */
using System;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MediumService.Common.Android.ActionBlockAdapter;

public class ActionBlockFactory : IActionBlockFactory
{
    private readonly ILoggerProvider loggerProvider;

    public ActionBlockFactory(ILoggerProvider loggerProvider)
    {
        this.loggerProvider = loggerProvider;
    }

    public IActionBlock<TInput> Create<TInput>(Action<TInput> action)
    {
        return new ActionBlockWrapper<TInput>(action, loggerProvider);
    }

    public IActionBlock<TInput> Create<TInput>(Func<TInput, Task> action)
    {
        return new ActionBlockWrapper<TInput>(action, loggerProvider);
    }

    private class ActionBlockWrapper<TInput> : IActionBlock<TInput>
    {
        /// <summary>
        /// Items travel as (input, scope) pairs. The block uses default options, so items are
        /// processed one at a time, in posting order, from an unbounded queue.
        /// </summary>
        private readonly ActionBlock<(TInput Input, LoggingScope loggingScope)> actionBlock;
        private readonly ILogger? logger;

        public ActionBlockWrapper(Action<TInput> action, ILoggerProvider provider)
        {
            logger = provider?.GetLogger<ActionBlockWrapper<TInput>>();
            actionBlock = new ActionBlock<(TInput Input, LoggingScope loggingScope)>(inputTuple =>
            {
                (var input, var loggingScope) = inputTuple;
                // A null logger makes this expression null, which using accepts, so the action
                // still runs, just without a scope.
                using (logger?.SetScopedContext(loggingScope))
                {
                    action(input);
                }
            });
        }

        public ActionBlockWrapper(Func<TInput, Task> action, ILoggerProvider provider)
        {
            logger = provider?.GetLogger<ActionBlockWrapper<TInput>>();
            actionBlock = new ActionBlock<(TInput Input, LoggingScope loggingScope)>(async inputTuple =>
            {
                (var input, var loggingScope) = inputTuple;
                using (logger?.SetScopedContext(loggingScope))
                {
                    // The scope stays open until the awaited task finishes, and the block starts
                    // the next item only after that.
                    await action(input).ConfigureAwait(false);
                }
            });
        }

        public Task Completion => actionBlock.Completion;
        public int InputCount => actionBlock.InputCount;

        public void Complete()
        {
            actionBlock.Complete();
        }

        public bool Post(TInput item)
        {
            // After Complete, or once an action has thrown and faulted the block, Post returns
            // false and the item is dropped.
            var loggingScope = logger?.GetScope() ?? default;
            return actionBlock.Post((item, loggingScope));
        }
    }
}
