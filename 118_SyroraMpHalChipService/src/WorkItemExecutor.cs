using Syrora.MpHal.ChipService.Queue;

using Syrora.MpHal.LoggingInterface;
using System;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;


namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// The main processing is done using the TPL dataflow library - it provides a solid base for asynchronous native processing and ties into existing threads - in other words NO additional thread should be associated specifically with this processor(assuming the native code doesn't spawn threads without notice).
    /// </summary>
    internal class WorkItemExecutor : IWorkItemExecuter
    {
        private readonly IMediumSession mediumSession;
        private readonly ICommunicationQueue communicationQueue;
        private readonly IAuroraChipControllerContainer auroraChipControllerContainer;
        private readonly ILogger? logger;
        private readonly ActionBlock<(string Port, LoggingScope Scope)> workItems;

        internal WorkItemExecutor(
            IMediumSession mediumSession,
            ICommunicationQueue communicationQueue,
            IAuroraChipControllerContainer auroraChipControllerContainer,
            ILoggerProvider? loggerProvider)
        {
            this.mediumSession = mediumSession ?? throw new ArgumentNullException(nameof(mediumSession));
            this.communicationQueue = communicationQueue ?? throw new ArgumentNullException(nameof(communicationQueue));
            this.auroraChipControllerContainer = auroraChipControllerContainer ?? throw new ArgumentNullException(nameof(auroraChipControllerContainer));
            logger = loggerProvider?.GetLogger(this.GetType().ToString());
            // MaxDegreeOfParallelism 1 makes the dispatch step serial; the item processing itself
            // is not serialised by this block.
            this.workItems = new ActionBlock<(string Port, LoggingScope Scope)>(this.ProcessingWorkItems,
                            new ExecutionDataflowBlockOptions { TaskScheduler = TaskScheduler.Default, MaxDegreeOfParallelism = 1 });
        }

        private void ProcessingWorkItems((string Port, LoggingScope Scope) input)
        {
            var port = input.Port;
            var loggingScopeParent = input.Scope;
            using var loggingScope = this.logger?.SetScopedContext(loggingScopeParent);
            try
            {
                var workItem = this.communicationQueue.GetWorkItemReadyForProcessing(port);
                if (workItem != null)
                {
                    // Fire-and-forget: the block moves on at once, so items of several ports may run
                    // at the same time; a fault of this task is logged by its continuation.
                    Task.Run(async () =>
                    {
                        var auroraChipController = this.auroraChipControllerContainer.GetOrCreate(port);
                        await workItem.ProcessItemAsync(this.mediumSession, this.communicationQueue, auroraChipController, this.logger).ConfigureAwait(continueOnCapturedContext: false);
                    }).ContinueWith(task => this.logger?.Fatal($"Processing task faulted", task.Exception?.Flatten()), TaskContinuationOptions.OnlyOnFaulted);
                }
            }
            catch (AggregateException ae)
            {
                this.logger?.Fatal($"Processing task faulted", ae.Flatten());
            }
            catch (Exception ex)
            {
                this.logger?.Fatal($"Processing task faulted", ex);
            }
        }

        public void AddCommunicationQueue(string port)
        {
            // The caller's logging scope travels with the port so that dispatch logs stay
            // correlated with the caller.
            this.workItems.Post((port, this.logger?.GetScope()));
        }

        public async Task CloseAsync()
        {
            this.logger?.Info(" called.");
            // After Complete, further posts are dropped; awaiting Completion waits only for
            // dispatch, not for items already started with Task.Run.
            this.workItems.Complete();
            await this.workItems.Completion.ConfigureAwait(continueOnCapturedContext: false);
        }
    }
}
