/*
 * Holds the pending work items for one port in two queues: a primary queue of ordinary items and a
 * secondary queue that keeps only the newest background-persist item. Enqueue wraps each item in a
 * node driven by a state machine, GetWorkItem walks the queues in order to build the next
 * CommunicationWorkItem, and FinalizeProcessItem releases it so the next one can be prepared. The
 * background item is released by a delayed task started in WaitForBackgroundWork and held back by
 * SuspendBackgroundWork; both replace a shared cancellation source. Queue access and state changes
 * are done under syncLock, and UpdateIsBusy reports each change in busy or background state to the
 * communication queue.
 */
namespace Syrora.MpHal.ChipService.Queue
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Syrora.MpHal.ChipService.StateMachine;
    using Syrora.MpHal.LoggingInterface;

    internal class PortQueue : IPortQueue, IDisposable
    {
        internal PortQueue(
            ICommunicationQueueEventTrigger communicationQueue,
            ILoggerProvider loggerProvider,
            IWorkItemNodeFactory workItemNodeFactory,
            string port,
            IBackgroundDelayProvider backgroundDelayProvider)
        {
            this.communicationQueue = communicationQueue;
            // The logger is null when no provider is given; every logging call uses ?. so logging
            // stays optional.
            this.logger = loggerProvider?.GetLogger(GetType().ToString());
            this.workItemNodeFactory = workItemNodeFactory;
            this.port = port;
            this.backgroundDelayProvider = backgroundDelayProvider;
        }

        private readonly ICommunicationQueueEventTrigger communicationQueue;
        private readonly ILogger logger;
        private readonly IWorkItemNodeFactory workItemNodeFactory;
        private readonly string port;
        private readonly IBackgroundDelayProvider backgroundDelayProvider;

        /// <summary>
        /// Guards both queues, processingWorkItem and the busy state; Monitor is reentrant, so
        /// FinishBackgroundWorkAsync can call GetWorkItem while already holding it.
        /// </summary>
        private readonly object syncLock = new();
        private readonly ConcurrentQueue<IWorkItemNode> workItems = new();
        private readonly ConcurrentQueue<IWorkItemNode> secondaryQueue = new();

        /// <summary>
        /// The item last handed out in Normal mode; while it is set, Normal-mode preparation
        /// returns null, and FinalizeProcessItem clears it.
        /// </summary>
        private CommunicationWorkItem processingWorkItem;

        private const int FallbackDefaultDelay = 3000;

        /// <summary>
        /// Set to 0 by ProcessQueuedItemsAsync so the wait loop in WaitForBackgroundWork ends at
        /// its next check.
        /// </summary>
        private int? temporaryDelayOverwrite;

        /// <summary>
        /// Precedence is override, then provider, then 3000 ms; e.g. no override and a null
        /// provider give 3000.
        /// </summary>
        private int Delay => temporaryDelayOverwrite ?? this.backgroundDelayProvider?.DefaultBackgroundPersistDelay ?? FallbackDefaultDelay;

        /// <summary>
        /// Replaced on every SuspendBackgroundWork and WaitForBackgroundWork; its token is captured
        /// by the delay task and by background items built in PrepareCommunicationWorkItem.
        /// </summary>
        private CancellationTokenSource cancellationToken = new CancellationTokenSource();

        /// <summary>
        /// False during ProcessQueuedItemsAsync, so replacing the source then does not cancel the
        /// old one and a running delay or background item keeps going.
        /// </summary>
        private bool isCancellationPossible = true;

        public void Enqueue(WorkItem workItem)
        {
            ArgumentNullException.ThrowIfNull(workItem, nameof(workItem));
            // The comparison ignores case, so "com1" matches "COM1".
            if (!string.Equals(workItem.Port, this.port, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException($"The work item's port must match {this.port} but is {workItem.Port}.", nameof(workItem));
            }

            // BackgroundPersist items go to the secondary queue with a
            // BackgroundWorkItemStateMachine; all others go to the primary queue with a
            // WorkItemStateMachine.
            bool isBackground = workItem.CommandMode == CommandMode.BackgroundPersist;
            lock (this.syncLock)
            {
                if (isBackground)
                {
                    this.AddBackgroundWorkItem(workItem);
                }
                else
                {
                    this.AddWorkItem(workItem);
                }

                // Recomputed after adding so listeners learn when the port becomes busy.
                this.UpdateIsBusy();
            }
        }

        private void AddWorkItem(WorkItem workItem)
        {
            var stateMachine = new WorkItemStateMachine();
            var newNode = this.workItemNodeFactory.Create(workItem, stateMachine);
            this.workItems.Enqueue(newNode);
        }

        private void AddBackgroundWorkItem(WorkItem workItem)
        {
            var stateMachine = new BackgroundWorkItemStateMachine();
            var newNode = this.workItemNodeFactory.Create(workItem, stateMachine);
            this.secondaryQueue.Enqueue(newNode);

            // Background work item queue size of maximum one...
            while (this.secondaryQueue.Count > 1)
            {
                // TryDequeue takes from the front, so older background nodes are dropped and the
                // node just added survives; e.g. with two queued, one dequeue leaves only the new
                // one.
                _ = this.secondaryQueue.TryDequeue(out _);
            }
        }

        public void Clear()
        {
            lock (this.syncLock)
            {
                // Items that are not yet completed are cancelled before being dropped; null and
                // completed items are skipped.
                foreach (var workItem in this.workItems.Concat(this.secondaryQueue).Select(n => n.WorkItem).
                    Where(item => item != null && !item.IsCompleted))
                {
                    workItem.SetCancel();
                }

                while (this.workItems.TryDequeue(out _))
                {
                }

                while (this.secondaryQueue.TryDequeue(out _))
                {
                }

                // With both queues empty, IsBusyPrimary becomes false and the background state is
                // settled by the empty-queue branch of UpdateIsBusy.
                this.UpdateIsBusy();
            }
        }

        public WorkItemState ChangeState(WorkItem workItem, WorkItemCommand command)
        {
            lock (this.syncLock)
            {
                // Throws ArgumentOutOfRangeException when the item is in neither queue.
                return this.SetState(workItem, command);
            }
        }

        public WorkItemState GetStatus(WorkItem workItem)
        {
            lock (this.syncLock)
            {
                var node = this.GetNode(workItem);
                // Throws the same way as ChangeState for an unknown item.
                return node.CurrentState;
            }
        }

        public CommunicationWorkItem GetWorkItem(WorkItemMode mode)
        {
            lock (this.syncLock)
            {
                this.logger?.Debug(() => FormattableString.Invariant($"Begin GetWorkItem - mode: '{mode}'."));
                var workItem = this.PrepareCommunicationWorkItem(mode);
                // Preparation can dequeue finished nodes and move nodes into Merging, so busy
                // state is recomputed afterwards.
                this.UpdateIsBusy();
                this.logger?.Debug(() => FormattableString.Invariant($"End GetWorkItem - mode: '{mode}'."));

                return workItem;
            }
        }

        public void FinalizeProcessItem(WorkItem workItem, bool interruptible)
        {
            // A non-interruptible background item keeps processingWorkItem set, so no other
            // Normal-mode item is prepared until a later call clears it.
            if (!interruptible && workItem.CommandMode == CommandMode.BackgroundPersist)
            {
                this.logger?.Debug(() => "ProcessItem skip finalizing.");
                return;
            }

            lock (this.syncLock)
            {
                // Clearing this lets the next Normal-mode GetWorkItem prepare a new item.
                this.processingWorkItem = null;
            }

            this.logger?.Debug(() => "ProcessItem finalized.");
        }

        public void SuspendBackgroundWork()
        {
            // Cancelling the old token stops a pending WaitForBackgroundWork delay before it can
            // mark the background item ready.
            this.CancelAndSetNewTokenSource();

            lock (this.syncLock)
            {
                var node = this.GetBackgroundNode();

                // A background node that is Processing or ReadyNotInterruptible is left alone; any
                // other state receives Suspend.
                if (node is not null &&
                    node.CurrentState is not WorkItemState.Processing and not WorkItemState.ReadyNotInterruptible)
                {
                    this.SetState(node.WorkItem, WorkItemCommand.Suspend);
                }
            }
        }

        public bool TryGetPendingBackgroundCommands(out IEnumerable<ChipCommand> commands)
        {
            // We have to get the node in a lock, unpack afterwards
            IWorkItemNode item;
            lock (this.syncLock)
            {
                // GetBackgroundNode returns null when the secondary queue is empty.
                item = this.GetBackgroundNode();
            }

            // Commands are read outside the lock; true is returned whenever a background node
            // exists, even if its Commands is null.
            var workItem = item?.WorkItem;
            if (workItem is not null)
            {
                commands = workItem.Commands;
                return true;
            }

            commands = null;
            return false;
        }

        public async Task FinishBackgroundWorkAsync(
            IMediumSession mediumSession,
            ICommunicationQueue queue,
            ICommandProcessing commandProcessing)
        {
            CommunicationWorkItem workItem = null;

            lock (this.syncLock)
            {
                var node = this.GetBackgroundNode();
                if (node != null)
                {
                    // Retrieve the messages that are awaiting persistence.
                    if (node.CurrentState is WorkItemState.Aborted or WorkItemState.ReadyNotInterruptible)
                    {
                        // Only Aborted or ReadyNotInterruptible nodes are forced;
                        // ForceRetreiveBackground then looks at the secondary queue alone and
                        // ignores processingWorkItem.
                        this.SetState(node.WorkItem, WorkItemCommand.ForceBackgroundPersist);

                        // GetWorkItem takes syncLock again, which Monitor allows on the same
                        // thread.
                        workItem = this.GetWorkItem(WorkItemMode.ForceRetreiveBackground);
                    }
                }
            }

            if (workItem == null)
            {
                this.logger?.Debug(() => FormattableString.Invariant($"FinishBackgroundWorkAsync could not get workitem on port: '{this.port}'"));
            }
            else
            {
                // Awaited outside the lock so other callers are not blocked for the whole
                // communication.
                await workItem.ProcessItemAsync(mediumSession, queue, commandProcessing, this.logger).ConfigureAwait(false);
            }
        }

        public void WaitForBackgroundWork()
        {
            // Cancels an earlier delay task, unless a flush has turned cancellation off, so only
            // the newest timer can release the item.
            this.CancelAndSetNewTokenSource();

            var waitOnTrigger = false;
            lock (this.syncLock)
            {
                var node = this.GetBackgroundNode();

                if (node is not null && node.CurrentState is not WorkItemState.Processing)
                {
                    // Resume goes to any background node that is not Processing; if the state
                    // machine answers ReadyNotInterruptible, no timer is started.
                    var state = this.SetState(node.WorkItem, WorkItemCommand.Resume);
                    waitOnTrigger = state == WorkItemState.ReadyNotInterruptible;
                }
            }

            if (waitOnTrigger)
            {
                return;
            }

            // Captured now so that a later replacement of the source cancels this task and not a
            // newer one.
            var token = this.CancellationToken;
            _ = Task.Run(
                async () =>
                {
                    using var loggerContext = this.logger?.SetScopedContext(new LoggingScope("PortQueue.WaitForBackgroundWork", this.port), false);

                    // Waits in 100 ms steps and rereads Delay each step, so a zero override ends
                    // the wait early; e.g. with 3000 ms it awaits 30 times. A cancelled token
                    // makes Task.Delay throw and ends the task.
                    for (int delayedTimeMs = 0, delayIntervalMs = 100; delayedTimeMs < this.Delay; delayedTimeMs += delayIntervalMs)
                    {
                        await Task.Delay(delayIntervalMs, token).ConfigureAwait(false);
                    }

                    // Checked again because cancellation can arrive after the last delay step has
                    // finished.
                    if (!token.IsCancellationRequested)
                    {
                        var isSuccess = false;
                        lock (this.syncLock)
                        {
                            var node = this.GetBackgroundNode();
                            if (node is not null && node.CurrentState is not WorkItemState.Processing)
                            {
                                // The event below is raised only when this transition does not end
                                // in ReadyNotInterruptible.
                                var state = this.SetState(node.WorkItem, WorkItemCommand.ReadyForBackgroundPersist);
                                isSuccess = state != WorkItemState.ReadyNotInterruptible;
                            }
                        }

                        if (isSuccess)
                        {
                            // Raised outside the lock.
                            this.communicationQueue.RaiseQueueNewItemsReady(this.port);
                        }
                    }
                },
                token);
        }

        /// <summary>
        /// Should generally not be used.
        /// If a portqueue may go into a state where it has no items and thus no possible way to exit its busy state, you may use this.
        /// Use <see cref="ExitLockBoundary"/> to exit.
        /// </summary>
        public bool EnterLockBoundary()
        {
            var gotLock = false;
            // The ref flag is set only once the lock is held; callers must pass the returned value
            // to ExitLockBoundary.
            Monitor.Enter(this.syncLock, ref gotLock);

            return gotLock;
        }

        /// <summary>
        /// Should generally not be used.
        /// If a portqueue may go into a state where it has no items and thus no possible way to exit its busy state, you may use this.
        /// Must be paired up with <see cref="EnterLockBoundary"/> and actions performed after aquiring a lock through <see cref="EnterLockBoundary"/>
        /// should be terminated with this method.
        /// </summary>
        public void ExitLockBoundary(bool lockWasTaken)
        {
            if (lockWasTaken)
            {
                Monitor.Exit(this.syncLock);
            }
        }

        public bool HasUncompletedItems
        {
            get
            {
                lock (this.syncLock)
                {
                    // Only the primary queue counts; Aborted and Completed nodes are treated as
                    // done.
                    return this.workItems.Any(
                        n => n.CurrentState is not WorkItemState.Aborted and not WorkItemState.Completed);
                }
            }
        }

        public bool HasAnyItems
        {
            get
            {
                lock (this.syncLock)
                {
                    // Also counts finished nodes that have not yet been dequeued.
                    return this.workItems.Any() || this.secondaryQueue.Any();
                }
            }
        }

        public bool HasUncompletedBackgroundItems
        {
            get
            {
                lock (this.syncLock)
                {
                    var node = this.GetBackgroundNode();
                    // True for any background node that is not Completed, including Aborted and
                    // Error.
                    return node is not null && node.CurrentState is not WorkItemState.Completed;
                }
            }
        }

        public async Task ProcessQueuedItemsAsync()
        {
            // Ensure a fast flush
            this.temporaryDelayOverwrite = 0;

            // Keeps CancelAndSetNewTokenSource calls during the flush from cancelling the
            // background timer or item.
            this.isCancellationPossible = false;
            // Polls every 100 ms with no timeout and without the lock, returning only when both
            // primary and background work are idle.
            while (this.IsBusy)
            {
                await Task.Delay(100).ConfigureAwait(false);
            }

            this.isCancellationPossible = true;
            // Restores the normal background delay.
            this.temporaryDelayOverwrite = null;
        }

        public bool IsBusy => this.IsBusyPrimary || this.IsBusyBackground;

        /// <summary>
        /// Completed, Stopped and None all count as idle.
        /// </summary>
        public bool IsBusyBackground =>
            this.BackgroundOperationState is BackgroundOperationState.InProgress or BackgroundOperationState.Pending;

        private bool IsBusyPrimary { get; set; }

        public BackgroundOperationState BackgroundOperationState { get; private set; }

        /// <summary>
        /// Set in PrepareCommunicationWorkItem when a background node is seen Completed and reset
        /// when one waits for persist; picks Completed or Stopped once the secondary queue is
        /// empty.
        /// </summary>
        private bool IsBackgroundCompleted { get; set; }

        private void CancelAndSetNewTokenSource()
        {
            // The new source is swapped in before the old one is cancelled; the old one is
            // disposed in both cases.
            var oldToken = Interlocked.Exchange(ref this.cancellationToken, new CancellationTokenSource());
            if (this.isCancellationPossible)
            {
                oldToken?.Cancel();
            }

            oldToken?.Dispose();
        }

        private CancellationToken CancellationToken => this.cancellationToken.Token;

        private IWorkItemNode GetNode(WorkItem workItem)
        {
            // SingleOrDefault throws InvalidOperationException if the same item is held by two
            // nodes.
            var node = this.workItems.Concat(this.secondaryQueue).SingleOrDefault(n => ReferenceEquals(n.WorkItem, workItem));

            return node ?? throw new ArgumentOutOfRangeException(
                nameof(workItem),
                FormattableString.Invariant($"The queue do not contain the workItemNode: {workItem}."));
        }

        /// <summary>
        /// Get the background node of the queue.
        /// </summary>
        /// <returns>Node that contains WorkItem.</returns>
        private IWorkItemNode GetBackgroundNode()
        {
            // The newest background node; given the one-item cap, normally the only one.
            return this.secondaryQueue.LastOrDefault();
        }

        private void UpdateIsBusy()
        {
            var oldIsBusy = this.IsBusyPrimary;
            var oldBackgroundState = this.BackgroundOperationState;

            this.IsBusyPrimary = this.workItems.Any(
                n => n.CurrentState is not WorkItemState.Aborted and not WorkItemState.Completed);

            // Null when the secondary queue is empty.
            var backgroundNodeState = this.GetBackgroundNode()?.CurrentState;
            if (backgroundNodeState != null)
            {
                switch (backgroundNodeState)
                {
                    case WorkItemState.AwaitOtherTask:
                    case WorkItemState.WaitForBackgroundPersistReady:
                        this.BackgroundOperationState = BackgroundOperationState.Pending;
                        break;
                    case WorkItemState.Ready:
                    case WorkItemState.Processing:
                    case WorkItemState.ReadyNotInterruptible:
                        this.BackgroundOperationState = BackgroundOperationState.InProgress;
                        break;
                    case WorkItemState.Error:
                    case WorkItemState.Aborted:
                        // Error or Aborted keep Pending if it is already set; otherwise the state
                        // becomes Stopped.
                        if (this.BackgroundOperationState != BackgroundOperationState.Pending)
                        {
                            this.BackgroundOperationState = BackgroundOperationState.Stopped;
                        }

                        break;
                }
            }
            else
            {
                // Post fix the background state based on whether or not we actually had anything in the background
                if (this.BackgroundOperationState != BackgroundOperationState.None)
                {
                    // With no background node, None stays None; any other state becomes Completed
                    // if the last background node was seen Completed, else Stopped.
                    this.BackgroundOperationState = this.IsBackgroundCompleted
                        ? BackgroundOperationState.Completed
                        : BackgroundOperationState.Stopped;
                }
            }

            var hasPrimaryOperationChanged = this.IsBusyPrimary != oldIsBusy;
            var hasBackgroundOperationChanged = this.BackgroundOperationState != oldBackgroundState;

            if (hasPrimaryOperationChanged || hasBackgroundOperationChanged)
            {
                // Raised only on a change, with flags telling which part changed.
                this.communicationQueue.RaiseQueueStateChanged(
                    this.IsBusyPrimary,
                    this.BackgroundOperationState,
                    this.port,
                    hasBackgroundOperationChanged,
                    hasPrimaryOperationChanged);
            }

            // Completed and Stopped are reported once and then reset; e.g. an Aborted node reports
            // Stopped, is stored as Pending, and a later update with the same node keeps Pending,
            // raising no new event.
            if (this.BackgroundOperationState is BackgroundOperationState.Completed)
            {
                this.BackgroundOperationState = BackgroundOperationState.None;
            }

            if (this.BackgroundOperationState is BackgroundOperationState.Stopped)
            {
                // Stopped turns into Pending while a background node still exists, else into None.
                this.BackgroundOperationState = backgroundNodeState.HasValue 
                    ? BackgroundOperationState.Pending 
                    : BackgroundOperationState.None;
            }
        }

        private WorkItemState SetState(WorkItem workItem, WorkItemCommand command)
        {
            var oldState = WorkItemState.None;
            // GetNode throws before the try, so an unknown item is not logged here.
            var workItemNode = this.GetNode(workItem);
            try
            {
                oldState = workItemNode.CurrentState;

                var newState = workItemNode.MoveNext(command);

                this.logger?.Debug(
                    () => FormattableString.Invariant(
                        $"State changed - workItemNode: '{workItemNode}', command '{command}', from state '{oldState}' to state '{newState}'."));

                return newState;
            }
            catch (Exception ex)
            {
                var errorMessage = new StringBuilder();
                errorMessage.Append(
                    FormattableString.Invariant($"ChangeState Error - workItemNode: '{workItemNode}', command '{command}'"));
                // The old state is added only when it was read and is not None.
                if (oldState != WorkItemState.None)
                {
                    errorMessage.Append(
                        FormattableString.Invariant($", old state '{oldState}'"));
                }

                errorMessage.Append('.');

                this.logger?.Error(errorMessage.ToString(), ex);

                // Rethrows with the original stack after logging.
                throw;
            }
        }

        /// <param name="mode">Indicates whether to prepare for the normal workflow or for force retreival.
        /// Also determines essential prerequisites for the list to be relevant.
        /// Setting the mode to
        ///     <see cref="WorkItemMode.Normal"/> requires that there is no currently prepared item through <see cref="processingWorkItem"/>.
        /// </param>
        private CommunicationWorkItem PrepareCommunicationWorkItem(WorkItemMode mode)
        {
            // Force mode skips this check so a background item can be fetched while another item
            // is in flight.
            if (mode == WorkItemMode.Normal && this.processingWorkItem != null)
            {
                return null;
            }

            var readyWorkItems = new List<IWorkItemNode>();
            var completedWorkItems = new List<IWorkItemNode>();
            // Stays None unless a background node is accepted, so only background work can be
            // cancelled through the port's token source.
            var token = CancellationToken.None;

            // Normal mode walks the primary queue first, then the secondary one, in queue order.
            var candidates = mode switch
            {
                WorkItemMode.Normal => this.workItems.Concat(this.secondaryQueue),
                WorkItemMode.ForceRetreiveBackground => this.secondaryQueue,
                _ => throw new ArgumentOutOfRangeException(nameof(mode), mode, null),
            };

            foreach (var node in candidates)
            {
                var breakLoop = false;

                switch (node.CurrentState)
                {
                    // A waiting background node stops the walk and marks background work as not
                    // completed.
                    case WorkItemState.WaitForBackgroundPersistReady:
                        this.IsBackgroundCompleted = false;
                        breakLoop = true;
                        break;
                    // An Error node stops the walk; nodes behind it wait.
                    case WorkItemState.Error:
                        breakLoop = true;
                        break;
                    case WorkItemState.Ready:
                    case WorkItemState.AwaitOtherTask:
                    case WorkItemState.ReadyNotInterruptible:
                        // A background node is accepted only when nothing was collected before it;
                        // e.g. two Ready primary nodes followed by a background node stop the walk
                        // after the two, and the background node waits for a later call.
                        if (node.WorkItem.CommandMode is CommandMode.BackgroundPersist)
                        {
                            breakLoop = readyWorkItems.Count > 0;

                            if (!breakLoop)
                            {
                                token = this.CancellationToken;
                            }
                        }

                        if (!breakLoop)
                        {
                            readyWorkItems.Add(node);
                        }

                        break;
                    // A running node stops the walk, so nothing behind it is prepared.
                    case WorkItemState.Processing:
                        breakLoop = true;
                        break;
                    // Aborted primary nodes are marked for removal; an aborted background node
                    // stays so FinishBackgroundWorkAsync can still force it.
                    case WorkItemState.Aborted:
                        if (node.WorkItem.CommandMode != CommandMode.BackgroundPersist)
                        {
                            completedWorkItems.Add(node);
                        }

                        break;
                    // Completed nodes are marked for removal; a completed background node also
                    // sets IsBackgroundCompleted.
                    case WorkItemState.Completed:
                        completedWorkItems.Add(node);

                        if (node.WorkItem.CommandMode == CommandMode.BackgroundPersist)
                        {
                            this.IsBackgroundCompleted = true;
                        }

                        break;
                    default:
                        // Any other state, None included, throws.
                        throw new InvalidOperationException("The workItemNode state is not recognized.");
                }

                if (breakLoop)
                {
                    break;
                }
            }

            var builtWorkItemsCollection = new List<CommunicationWorkItem>();
            // The builder groups the ready nodes into communication items and moves mergeable
            // nodes to Merging through SetState.
            builtWorkItemsCollection.AddRange(
                WorkItemsBuilder.Create(
                    readyWorkItems,
                    t => { this.SetState(t.WorkItem, WorkItemCommand.Merging); },
                    token,
                    this.logger));

            // Only the first built item is returned; null when nothing was ready.
            var workItem = builtWorkItemsCollection.FirstOrDefault();

            if (mode is WorkItemMode.Normal)
            {
                // Normal mode records the item, even when it is null.
                this.processingWorkItem = workItem;
            }

            var queues = new[]
            {
                this.workItems,
                this.secondaryQueue,
            };

            foreach (var queue in queues)
            {
                // Removes finished nodes only from the front of each queue and stops at the first
                // pending one, keeping order; e.g. [Completed, Ready, Completed] loses only the
                // first.
                while (queue.TryPeek(out var node) && completedWorkItems.Contains(node))
                {
                    _ = queue.TryDequeue(out _);
                }
            }

            return workItem;
        }

        #region IDisposable

        public void Dispose()
        {
            this.Dispose(true);

            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the current source is disposed; it is not cancelled first.
                this.cancellationToken.Dispose();
            }
        }

        #endregion
    }
}
