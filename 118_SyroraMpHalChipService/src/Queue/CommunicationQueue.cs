/*
 * Coordinates per-port work queues for one session, creating a port queue the first time a port is
 * used and keeping them all in a shared concurrent dictionary. Enqueue stamps each request with a
 * session-wide sequence number and pauses background work. It then raises NewItemsReady so worker
 * threads fetch items via GetWorkItemReadyForProcessing. FinalizeProcessItem ends an item, clears
 * the port on error, restarts background work once no port has foreground items left, and signals
 * again. Port queues get this instance at creation and report state through RaiseQueueStateChanged
 * and RaiseQueueNewItemsReady.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.ChipService.StateMachine;

namespace Syrora.MpHal.ChipService.Queue
{
    internal class CommunicationQueue : ICommunicationQueue, ICommunicationQueueEventTrigger
    {
        private readonly string sessionId;
        private readonly ILogger? logger;
        private readonly IPortQueueFactory portQueueFactory;

        /// <summary>
        /// Last sequence number handed out; changed only through Interlocked so concurrent Enqueue
        /// calls never share a number.
        /// </summary>
        private int currentSequentialNumber;

        internal CommunicationQueue(string sessionId, ILoggerProvider? loggerProvider, IPortQueueFactory portQueueFactory)
        {
            if (string.IsNullOrWhiteSpace(sessionId))
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            this.sessionId = sessionId;
            logger = loggerProvider?.GetLogger(GetType().ToString());
            this.portQueueFactory = portQueueFactory;

            // Send "init"-ready event so an EventThread blocked on ProcessQueuedItems doesn't have to timeout their for first work item.
            NewItemsReady?.Invoke(this, new NewItemsReadyEventArgs(this, "-1"));
        }

        /// <summary>
        /// Returns the ticket even when it was cancelled on entry; in that case no background work
        /// is suspended and no NewItemsReady event is raised.
        /// </summary>
        public WorkItem Enqueue(string port, CommandMode commandMode, ChipCommand[] commands)
        {
            if (string.IsNullOrWhiteSpace(port))
            {
                throw new ArgumentNullException(nameof(port));
            }

            ArgumentNullException.ThrowIfNull(commands);
            if (commands.Length == 0)
            {
                throw new ArgumentException("commands must not be empty.", nameof(port));
            }

            var portQueue = GetOrAddPortQueue(port);
            var ticket = CreateWorkItem(port, commandMode, commands);

            portQueue.Enqueue(ticket);
            // A ticket whose completion task is already cancelled after queuing needs no
            // processing, so the method stops here.
            if (ticket.Complete().IsCanceled)
            {
                return ticket;
            }

            // BackgroundEnqueueIfBusy pauses background work only on this port; any other mode
            // passes null, which pauses background work on every port.
            var portToSuspendBackgroundTo = commandMode == CommandMode.BackgroundEnqueueIfBusy ? port : null;
            SuspendBackgroundWork(portToSuspendBackgroundTo);

            RaiseQueueNewItemsReady(port);

            return ticket;
        }

        protected virtual WorkItem CreateWorkItem(string port, CommandMode commandMode, ChipCommand[] commands)
        {
            // The first item of a session gets 1, the next 2, and so on; after int.MaxValue the
            // increment wraps to int.MinValue.
            var seq = Interlocked.Increment(ref currentSequentialNumber);
            return new WorkItem(sessionId, port, seq, commandMode, commands);
        }

        /// <summary>
        /// Returns null when the port has no queue yet or the queue yields no normal-mode item.
        /// </summary>
        public CommunicationWorkItem? GetWorkItemReadyForProcessing(string port)
        {
            var portQueue = GetPortQueue(port);
            var newWorkItem = portQueue?.GetWorkItem(WorkItemMode.Normal);

            return newWorkItem;
        }

        public void FinalizeProcessItem(WorkItem workItem, bool interruptible)
        {
            try
            {
                // Throws ArgumentOutOfRangeException if the item's port was closed or never used.
                IPortQueue port = GetPortQueue(workItem);

                // An item that ended in Error drops everything still queued on its port before the
                // port queue finalizes it.
                if (port.HasAnyItems && port.GetStatus(workItem) == WorkItemState.Error)
                {
                    if (portQueues.TryGetValue(workItem.Port, out var portQueue))
                    {
                        portQueue.Clear(); // clear items in port queue in side CommunicationQueue to not let further queued operations start before delayed "finalize"/"close port" is done.
                    }
                }

                port.FinalizeProcessItem(workItem, interruptible);
                // Runs after the port queue has finalized the item, so the item no longer counts
                // as uncompleted when background work is checked.
                StartBackgroundWork(workItem);

                RaiseQueueNewItemsReady(workItem.Port);

                logger?.Debug(() => FormattableString.Invariant($"ProcessItem finalized - workItem: {workItem}."));
            }
            catch (Exception e)
            {
                logger?.Error(string.Format(CultureInfo.InvariantCulture, "FinalizeProcessItem Error - Ticket: {0}.", workItem), e);
                // The error is logged with the ticket and then rethrown unchanged to the caller.
                throw;
            }
        }

        public WorkItemState ChangeState(WorkItem workItem, WorkItemCommand command)
        {
            var port = GetPortQueue(workItem);
            return port.ChangeState(workItem, command);
        }

        /// <summary>
        /// Returns false for an unknown port, so callers should pass the result back to
        /// ExitLockBoundary as lockWasTaken.
        /// </summary>
        public bool EnterLockBoundary(string port)
        {
            var portQueue = GetPortQueue(port);
            if (portQueue == null)
            {
                return false;
            }

            return portQueue.EnterLockBoundary();
        }

        public void ExitLockBoundary(string port, bool lockWasTaken)
        {
            var portQueue = GetPortQueue(port);
            portQueue?.ExitLockBoundary(lockWasTaken);
        }

        /// <summary>
        /// An unknown port counts as not busy.
        /// </summary>
        public bool IsBackgroundQueueOnPortBusy(string port)
        {
            bool busy = false;
            if (portQueues.TryGetValue(port, out var portQueue))
            {
                busy = portQueue.IsBusyBackground;
            }

            return busy;
        }

        public bool IsQueueOnPortBusy(string port)
        {
            bool busy = false;
            if (portQueues.TryGetValue(port, out var portQueue))
            {
                busy = portQueue.IsBusy;
            }

            return busy;
        }

        public bool TryGetPendingBackgroundCommands(string port, out IEnumerable<ChipCommand>? commands)
        {
            var pq = GetPortQueue(port);
            if (pq != null)
            {
                return pq.TryGetPendingBackgroundCommands(out commands);
            }

            commands = null;
            return false;
        }

        /// <summary>
        /// The port must already have a queue; the null-forgiving access fails with a
        /// NullReferenceException otherwise.
        /// </summary>
        public Task FinishBackgroundWorkAsync(IMediumSession mediumSession, string port, ICommandProcessing commandProcessing)
        {
            var pq = GetPortQueue(port);
            return pq!.FinishBackgroundWorkAsync(mediumSession, this, commandProcessing);
        }

        /// <summary>
        /// Completes at once when the port has no queue.
        /// </summary>
        public async Task ProcessQueuedItemsAsync(string port)
        {
            if (portQueues.TryGetValue(port, out var pq))
            {
                await pq.ProcessQueuedItemsAsync().ConfigureAwait(false);
            }
        }

        public void ClearQueue(string port)
        {
            if (portQueues.TryGetValue(port, out var pq))
            {
                pq.Clear();
            }
        }

        /// <summary>
        /// Removes the queue before disposing it, so a later Enqueue on the same port builds a
        /// fresh queue through the factory.
        /// </summary>
        public void Close(string port)
        {
            if (portQueues.TryRemove(port, out var portQueue))
            {
                portQueue.Dispose();
            }
        }

        /// <summary>
        /// False when no port queue exists.
        /// </summary>
        public bool HasItems => portQueues.Values.Any(q => q.HasAnyItems);

        public event EventHandler<NewItemsReadyEventArgs>? NewItemsReady; // for work threads

        /// <summary>
        /// Starts with an empty handler, so raising it never needs a null check.
        /// </summary>
        public event EventHandler<CommunicationQueueStateEventArgs> StateChanged = (_, _) => { }; // for chipservice

        #region IDisposable
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each port queue is disposed on its own, and any exception is swallowed so the
                // remaining queues still get disposed.
                foreach (var portQueue in portQueues.Values)
                {
                    try
                    {
                        portQueue.Dispose();
                    }
                    // ReSharper disable once EmptyGeneralCatchClause
                    catch { }
                }

                portQueues?.Clear();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region privates
        private void SuspendBackgroundWork(string? port)
        {
            IEnumerable<IPortQueue> portQueuesToSuspend;

            // A null or blank port means every port; a named port with no queue suspends nothing.
            if (!string.IsNullOrWhiteSpace(port))
            {
                portQueuesToSuspend = portQueues.TryGetValue(port, out var pq) ? [pq] : Enumerable.Empty<IPortQueue>();
            }
            else
            {
                portQueuesToSuspend = portQueues.Values;
            }

            foreach (var portQueueToSuspend in portQueuesToSuspend)
            {
                portQueueToSuspend.SuspendBackgroundWork();
            }
        }

        [SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "Already disposed.")]
        private IPortQueue GetOrAddPortQueue(string port)
        {
            // Under concurrent first use of a port, ConcurrentDictionary may run the factory more
            // than once, but only one queue is stored and returned to all callers.
            var newPortQueue = portQueues.GetOrAdd(port, _ => portQueueFactory.CreatePortQueue(port, this));
            return newPortQueue;
        }

        /// <summary>
        /// Background work resumes only when no port at all has uncompleted foreground items, not
        /// just the port of the finished item.
        /// </summary>
        private void StartBackgroundWork(WorkItem workItem)
        {
            //Return to let normal queue handling continue if there's a "non-background"/active command in progress
            if (portQueues.Any(p => p.Value.HasUncompletedItems))
            {
                return;
            }

            bool started = false;

            // Every port with unfinished background items is resumed, and the debug message is
            // logged only if at least one was.
            var portsWithBackgroundItems = portQueues.Values.Where(portQueue => portQueue.HasUncompletedBackgroundItems);
            foreach (var portQueue in portsWithBackgroundItems)
            {
                started = true;
                portQueue.WaitForBackgroundWork();
            }

            if (started)
            {
                logger?.Debug(() => FormattableString.Invariant($"Background work Started - Invoked by workItem: {workItem}."));
            }
        }

        private IPortQueue GetPortQueue(WorkItem workItem)
        {
            var portQueue = GetPortQueue(workItem.Port);
            if (portQueue is null)
            {
                throw new ArgumentOutOfRangeException(nameof(workItem));
            }

            return portQueue;
        }

        private IPortQueue? GetPortQueue(string port)
        {
            if (!portQueues.TryGetValue(port, out var portQueue))
            {
                return null;
            }

            return portQueue;
        }
        #endregion

        #region private
        private readonly ConcurrentDictionary<string, IPortQueue> portQueues = new();
        #endregion

        /// <summary>
        /// Public so port queues can signal new work through the same event worker threads
        /// subscribe to.
        /// </summary>
        public void RaiseQueueNewItemsReady(string port)
        {
            logger?.Debug(() => FormattableString.Invariant($"Raising new item ready event (Port: {port})"));
            NewItemsReady?.Invoke(this, new NewItemsReadyEventArgs(this, port));
        }

        /// <summary>
        /// Forwards port-queue state to StateChanged subscribers, carrying flags that say whether
        /// the background state, the queue state, or both changed.
        /// </summary>
        public void RaiseQueueStateChanged(bool isBusy, BackgroundOperationState backgroundOperationState, string port, bool didBackgroundStateUpdate, bool didQueueStateUpdate)
        {
            StateChanged?.Invoke(this, new CommunicationQueueStateEventArgs(isBusy, backgroundOperationState, port, didBackgroundStateUpdate, didQueueStateUpdate));
        }
    }
}
