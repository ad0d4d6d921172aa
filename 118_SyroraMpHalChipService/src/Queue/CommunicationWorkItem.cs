/*
 * Runs one queued group of work item nodes for a single port against a medium session, one ready
 * node at a time. Each pass takes the queue's lock for that port to pick the next node and move
 * its state. It releases the lock while the commands run asynchronously, then takes it again to
 * record the end or failure state. Results, cancellations and faults are given to the work items
 * only after the lock is released. Nodes awaiting another task that come before a picked node
 * share its outcome, and child nodes are bundled into the picked node's package and split back out
 * of the results.
 */
namespace Syrora.MpHal.ChipService.Queue
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Syrora.MpHal.ChipService.ChipCommands;
    using Syrora.MpHal.ChipService.StateMachine;
    using Syrora.MpHal.LoggingInterface;

    /// <summary>
    /// One instance covers a fixed node list and one cancellation token, both given at
    /// construction.
    /// </summary>
    internal class CommunicationWorkItem
    {
        /// <summary>
        /// Held as given; processing removes nodes from a copy of this list, so WorkItemNodes still
        /// returns every node.
        /// </summary>
        private readonly IList<IWorkItemNode> workItemNodes;

        /// <summary>
        /// Used only for nodes in the Ready state; ReadyNotInterruptible nodes run with
        /// CancellationToken.None.
        /// </summary>
        private readonly CancellationToken cancellation;

        internal CommunicationWorkItem(IList<IWorkItemNode> workItemNodes, CancellationToken cancellation)
        {
            this.workItemNodes = workItemNodes;
            this.cancellation = cancellation;
        }

        internal IEnumerable<IWorkItemNode> WorkItemNodes => this.workItemNodes;

        public async Task ProcessItemAsync(
            IMediumSession mediumSession,
            ICommunicationQueue queue,
            ICommandProcessing commandProcessing,
            ILogger logger)
        {
            logger?.Debug(nameof(this.ProcessItemAsync) + " Begin");

            // Most recent node returned by GetNextWorkItem; the outer finally finalizes it with
            // the interruptibility of the last node that was started. A later pick that finds no
            // ready node sets it back to null, and then only an error is logged.
            IWorkItemNode lastNode = null;
            bool wasInterruptible = true;

            try
            {
                List<IWorkItemNode> unhandledWorkItems = new List<IWorkItemNode>(this.workItemNodes);
                // Every lock call in this method uses the port of the first node; it is null for
                // an empty list or a node without a work item. An empty list makes the first pick
                // return no node, so the method returns at once and logs that it cannot finalize.
                string port = unhandledWorkItems.FirstOrDefault()?.WorkItem?.Port;
                bool shouldContinue;
                do
                {
                    bool lockEntered = false;
                    IWorkItemNode currentWorkItemNode;
                    CancellationToken cancellationToken;
                    IList<IWorkItemNode> awaitingWorkItems;
                    try
                    {
                        // The flag returned here is passed to the exit call in finally, so the
                        // lock is released only if it was taken, even when the pick or a state
                        // move throws.
                        lockEntered = queue.EnterLockBoundary(port);
                        shouldContinue = GetNextWorkItem(unhandledWorkItems, out awaitingWorkItems, out bool interruptible, out currentWorkItemNode);
                        lastNode = currentWorkItemNode;

                        // A node in a non-ready state stops the whole group and is still finalized
                        // as lastNode; a null node means only nodes awaiting other tasks were
                        // left.
                        if (!shouldContinue || currentWorkItemNode is null)
                        {
                            return;
                        }

                        wasInterruptible = interruptible;
                        // Non-interruptible nodes ignore this instance's token, so an
                        // OperationCanceledException from them fails the catch filter below and is
                        // handled as a fault.
                        cancellationToken = interruptible ? this.cancellation : CancellationToken.None;

                        // Checked while the lock is still held, so a cancelled interruptible node
                        // is suspended before it starts and the remaining nodes are left
                        // unprocessed.
                        if (cancellationToken.IsCancellationRequested)
                        {
                            currentWorkItemNode.MoveNext(WorkItemCommand.Suspend);
                            break;
                        }

                        currentWorkItemNode.MoveNext(WorkItemCommand.BeginExecute);
                    }
                    finally
                    {
                        queue.ExitLockBoundary(port, lockEntered);
                    }

                    // Built once so the same text appears in the success, suspend and fault logs.
                    string commandNames = string.Join(", ", currentWorkItemNode.WorkItem.Commands.Select(c => c.Name));
                    string waitingWorkItems = string.Join(", ", awaitingWorkItems);

                    try
                    {
                        // Called inside the try, so a first command that is not a package, or an
                        // empty command list, takes the fault path like a failed send.
                        AddBundledCommands(currentWorkItemNode);

                        logger?.Debug(() => FormattableString.Invariant($"Processing commands: '{commandNames}', workItem: '{currentWorkItemNode}'"));
                        // The send runs outside the lock, so other callers on the same port can
                        // change queue state while it is in progress.
                        var chipCommands = await commandProcessing.ProcessChipCommandsAsync(mediumSession, queue, currentWorkItemNode.WorkItem.Commands, cancellationToken).ConfigureAwait(false);
                        logger?.Debug(() => FormattableString.Invariant($"Processed commands: '{commandNames}', workItem'{currentWorkItemNode}'"));

                        List<WorkItem> workItems = new List<WorkItem>();
                        bool completeLockEntered = false;
                        try
                        {
                            logger?.Debug(() => FormattableString.Invariant($"Cleaning up processed commands: '{commandNames}', workItem: '{currentWorkItemNode}'"));
                            if (awaitingWorkItems.Any())
                            {
                                logger?.Debug(() => FormattableString.Invariant($"Related items processed: workItems: '{waitingWorkItems}'"));
                            }

                            // Awaiting nodes move to EndExecute under the lock before the current
                            // node, and their work items are collected so they can be completed
                            // later with the same result.
                            completeLockEntered = queue.EnterLockBoundary(port);

                            foreach (var awaitingWorkItem in awaitingWorkItems)
                            {
                                awaitingWorkItem.MoveNext(WorkItemCommand.EndExecute);
                                workItems.Add(awaitingWorkItem.WorkItem);
                            }

                            currentWorkItemNode.MoveNext(WorkItemCommand.EndExecute);
                            workItems.Add(currentWorkItemNode.WorkItem);
                            // Children move to EndBundled while the lock is still held; their
                            // results are set in the finally below, after the lock is released.
                            EndBundledCommands(currentWorkItemNode, logger);
                        }
                        finally
                        {
                            // Released before any SetCompleted call, so no completion is signalled
                            // while the port lock is held.
                            queue.ExitLockBoundary(port, completeLockEntered);

                            // Children are completed from the merged result before the parent
                            // items, and their commands are removed from the parent's package
                            // before the parent sees it.
                            CompleteBundledCommands(currentWorkItemNode, chipCommands, logger);
                            foreach (WorkItem workItem in workItems)
                            {
                                // Awaiting items receive the same result array as the current
                                // item, already trimmed of the children's commands.
                                workItem.SetCompleted(chipCommands);
                            }
                            logger?.Debug(
                                () => FormattableString.Invariant($"Cleaned up processed commands: '{commandNames}', workItem: '{currentWorkItemNode}'"));
                        }
                    }
                    catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
                    {
                        // Reached only when this node's own token was cancelled, which happens
                        // only for interruptible nodes.
                        logger?.Debug(() => FormattableString.Invariant($"Processing suspended commands: '{commandNames}', workItem: '{currentWorkItemNode}'"));

                        // The item is handed back to the queue as suspended and the loop stops, so
                        // nodes still in the unhandled list are not processed by this call.
                        queue.ChangeState(lastNode.WorkItem, WorkItemCommand.Suspend);
                        break;
                    }
                    catch (Exception ex)
                    {
                        logger?.Debug(() => FormattableString.Invariant($"Processing faulted - commands: '{commandNames}', workItem: '{currentWorkItemNode}'"));

                        if (awaitingWorkItems.Any())
                        {
                            logger?.Debug(() => FormattableString.Invariant($"Related items faulted: tickets: '{waitingWorkItems}'"));
                        }

                        // Collects the nodes moved to Fails so that their work items can be
                        // cancelled or faulted after the lock is released.
                        var workItemNodesBecomeError = new List<IWorkItemNode>();
                        var lockEnteredOnFaulted = false;
                        try
                        {
                            lockEnteredOnFaulted = queue.EnterLockBoundary(port);
                            currentWorkItemNode.MoveNext(WorkItemCommand.Fails);

                            foreach (var awaitingWorkItem in awaitingWorkItems)
                            {
                                awaitingWorkItem.MoveNext(WorkItemCommand.Fails);
                                workItemNodesBecomeError.Add(awaitingWorkItem);
                            }

                            // The break below runs the finally first and then leaves the do loop,
                            // so no later node in the group is attempted after a failure.
                            workItemNodesBecomeError.Add(currentWorkItemNode);

                            // Break outer loop
                            break;
                        }
                        finally
                        {
                            queue.ExitLockBoundary(port, lockEnteredOnFaulted);
                            // Only the ParallelCancelableDependingOnError mode asks
                            // TryResolveError to allow the error to be treated as a cancellation.
                            var cancelIt = currentWorkItemNode.WorkItem.CommandMode == CommandMode.ParallelCancelableDependingOnError;
                            logger?.Error("WorkItem changed state to failed, due to error", ex, nameof(this.ProcessItemAsync));

                            // When the error is resolved, each failed item is cancelled; otherwise
                            // each item is faulted with the original exception.
                            var resolved = commandProcessing.TryResolveError(ex, cancelIt);
                            if (resolved)
                            {
                                foreach (var workItemNode in workItemNodesBecomeError)
                                {
                                    workItemNode.WorkItem.SetCancel();
                                }
                            }
                            else
                            {
                                foreach (var workItemNode in workItemNodesBecomeError)
                                {
                                    workItemNode.WorkItem.SetFault(ex);
                                }
                            }
                        }
                    }

                    awaitingWorkItems = null;
                }
                while (unhandledWorkItems.Any());
            }
            finally
            {
                if (lastNode != null)
                {
                    // Runs on every exit path, including the early return and an exception thrown
                    // out of the loop.
                    queue.FinalizeProcessItem(lastNode.WorkItem, wasInterruptible);
                }
                else
                {
                    logger?.Error("Can not finalize the item.", nameof(this.ProcessItemAsync));
                }
            }

            logger?.Debug(nameof(this.ProcessItemAsync) + " End");
        }

        /// <summary>
        /// Scans the unhandled nodes in order. A node in a non-ready state ends the scan and
        /// returns false with that node, changing nothing. AwaitOtherTask nodes are collected until
        /// a Ready or ReadyNotInterruptible node is found, and that node and the collected ones are
        /// removed from the list. Example: [A AwaitOtherTask, B AwaitOtherTask, C Ready, D Ready]
        /// gives awaiting [A, B], current C, interruptible true, and leaves [D].
        /// </summary>
        private static bool GetNextWorkItem(
            List<IWorkItemNode> unhandledWorkItems,
            out IList<IWorkItemNode> awaitingWorkItems,
            out bool interruptible,
            out IWorkItemNode currentWorkItemNode)
        {
            // On the early false return awaitingWorkItems stays null, and the caller returns
            // before using it.
            awaitingWorkItems = null;
            interruptible = false;
            currentWorkItemNode = null;

            var awaitInTheCurrentProcessingSequenceCommands = new List<IWorkItemNode>();

            foreach (var workItemNode in unhandledWorkItems)
            {
                switch (workItemNode.CurrentState)
                {
                    case WorkItemState.None:
                    case WorkItemState.Processing:
                    case WorkItemState.Completed:
                    case WorkItemState.Error:
                    case WorkItemState.Aborted:
                    case WorkItemState.WaitForBackgroundPersistReady:
                        currentWorkItemNode = workItemNode;
                        return false;
                    case WorkItemState.AwaitOtherTask:
                        awaitInTheCurrentProcessingSequenceCommands.Add(workItemNode);
                        break;
                    case WorkItemState.Ready:
                        interruptible = true;
                        currentWorkItemNode = workItemNode;
                        break;
                    case WorkItemState.ReadyNotInterruptible:
                        currentWorkItemNode = workItemNode;
                        break;
                    default:
                        // The pick is not inside ProcessItemAsync's catch blocks, so this
                        // exception leaves that method after its outer finally runs.
                        throw new InvalidOperationException(FormattableString.Invariant($"The state is not supported: '{workItemNode.CurrentState}'"));
                }

                // Stops at the first ready node, so AwaitOtherTask nodes after it stay in the list
                // for later passes.
                if (currentWorkItemNode is not null)
                {
                    break;
                }
            }

            // Awaiting nodes are removed even when no ready node follows them.
            foreach (var ignored in awaitInTheCurrentProcessingSequenceCommands)
            {
                unhandledWorkItems.Remove(ignored);
            }

            if (currentWorkItemNode is not null)
            {
                unhandledWorkItems.Remove(currentWorkItemNode);
            }

            awaitingWorkItems = awaitInTheCurrentProcessingSequenceCommands.ToList();
            return true;
        }

        /// <summary>
        /// For each child, tags every command in the child's first package with the child's
        /// SequentialNumber and appends them to the parent's first package, which is replaced by a
        /// new array. Example: parent [P] and child 7 with [X, Y] give the parent [P, X, Y], with X
        /// and Y tagged 7. Both first commands are cast to HICommandPackageChipCommand, so any
        /// other type throws.
        /// </summary>
        private static void AddBundledCommands(IWorkItemNode currentWorkItemNode)
        {
            if (currentWorkItemNode.Children?.Any() is true)
            {
                foreach (var childBundlingNode in currentWorkItemNode.Children)
                {
                    var packageCommands = ((HICommandPackageChipCommand)childBundlingNode.WorkItem.Commands.First()).Commands.ToArray();
                    foreach (var childBundlingNodePackageCommand in packageCommands)
                    {
                        childBundlingNodePackageCommand.BundlingIdentifier = childBundlingNode.WorkItem.SequentialNumber;
                    }

                    var newPackageCommands = ((HICommandPackageChipCommand)currentWorkItemNode.WorkItem.Commands.First()).Commands.ToList();
                    newPackageCommands.AddRange(packageCommands);

                    ((HICommandPackageChipCommand)currentWorkItemNode.WorkItem.Commands.First()).Commands = newPackageCommands.ToArray();
                }
            }
        }

        /// <summary>
        /// Moves each child to EndBundled; the caller does this under the port lock, after the
        /// parent has reached EndExecute.
        /// </summary>
        private static void EndBundledCommands(IWorkItemNode parentBundlingNode, ILogger logger)
        {
            if (parentBundlingNode.Children?.Any() is true)
            {
                foreach (var childBundlingNode in parentBundlingNode.Children)
                {
                    childBundlingNode.MoveNext(WorkItemCommand.EndBundled);
                }

                logger?.Debug(() => "Bundling - MoveNext(EndBundled) children: " + string.Join(
                    ", ",
                    parentBundlingNode.Children.Select(childBundlingNode => childBundlingNode.WorkItem.SequentialNumber)));
            }
        }

        /// <summary>
        /// Gives each child a new package holding only the results tagged with its
        /// SequentialNumber, then removes those commands from the first result package so the
        /// parent keeps only its own commands. Example: if the results [P', X', Y'] have X' and Y'
        /// tagged 7, child 7 is completed with [X', Y'] and the parent is left with [P']. Nothing
        /// happens when the parent has no children.
        /// </summary>
        private static void CompleteBundledCommands(IWorkItemNode parentBundlingNode, ChipCommand[] resultingCommands, ILogger logger)
        {
            var bundledCommands = GetBundledCommands(parentBundlingNode, resultingCommands, logger);

            if (bundledCommands?.Any() is true)
            {
                var completed = new List<int>();
                foreach (var childBundlingNode in parentBundlingNode.Children)
                {
                    // GetBundledCommands adds an entry for every child, so each child is
                    // completed, with an empty package if no result carried its tag.
                    if (bundledCommands.TryGetValue(childBundlingNode.WorkItem.SequentialNumber, out var bundledCommandForChild))
                    {
                        completed.Add(childBundlingNode.WorkItem.SequentialNumber);
                        childBundlingNode.WorkItem.SetCompleted(new[]
                        {
                            new HICommandPackageChipCommand()
                            {
                                Commands = bundledCommandForChild
                            }
                        });
                    }
                }

                // Only the first result is trimmed; commands whose tag matches no child's
                // SequentialNumber stay with the parent.
                var originalPackageCommands = (resultingCommands.First() as HICommandPackageChipCommand).Commands;
                (resultingCommands.First() as HICommandPackageChipCommand).Commands =
                    originalPackageCommands.Where(command => !bundledCommands.ContainsKey(command.BundlingIdentifier)).ToArray();
                logger?.Debug(() => FormattableString.Invariant($"Bundling - SetCompleted children: {string.Join(
                    ", ",
                    completed)}"));
            }
        }

        /// <summary>
        /// Maps each child's SequentialNumber to the commands that carry that tag across all
        /// package results, or returns null when the parent has no children. Two children with the
        /// same SequentialNumber make Add throw.
        /// </summary>
        private static Dictionary<int, List<HIChipCommand>> GetBundledCommands(
            IWorkItemNode parentBundlingNode,
            ChipCommand[] resultingCommands,
            ILogger logger)
        {
            Dictionary<int, List<HIChipCommand>> parentAndResultCommands = null;
            if (parentBundlingNode.Children?.Any() is true)
            {
                parentAndResultCommands = new Dictionary<int, List<HIChipCommand>>();
                foreach (var childBundlingNode in parentBundlingNode.Children)
                {
                    parentAndResultCommands.Add(
                        childBundlingNode.WorkItem.SequentialNumber,
                        new List<HIChipCommand>());
                    foreach (var commandPackages in resultingCommands.Where(command => command is HICommandPackageChipCommand).Cast<HICommandPackageChipCommand>())
                    {
                        parentAndResultCommands[childBundlingNode.WorkItem.SequentialNumber].AddRange(commandPackages.Commands.Where(command => command.BundlingIdentifier == childBundlingNode.WorkItem.SequentialNumber));
                    }
                }
            }

            return parentAndResultCommands;
        }
    }
}
