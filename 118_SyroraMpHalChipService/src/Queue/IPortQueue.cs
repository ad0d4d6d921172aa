/*
 * Declares the queue for one port. Work items are enqueued, have their state read or advanced by
 * WorkItemCommand, are fetched as a CommunicationWorkItem according to a WorkItemMode, and are
 * finalized with an interruptible flag. Background work can be suspended, waited on or finished,
 * or its pending commands taken. The busy flags and BackgroundOperationState report on its
 * progress.
 */
using Syrora.MpHal.ChipService.StateMachine;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrora.MpHal.ChipService.Queue
{
    internal interface IPortQueue : IDisposable
    {
        void Enqueue(WorkItem workItem);
        void Clear();
        WorkItemState ChangeState(WorkItem workItem, WorkItemCommand command);
        WorkItemState GetStatus(WorkItem workItem);
        CommunicationWorkItem GetWorkItem(WorkItemMode mode);
        void FinalizeProcessItem(WorkItem workItem, bool interruptible);
        void SuspendBackgroundWork();
        bool TryGetPendingBackgroundCommands(out IEnumerable<ChipCommand> commands);
        Task FinishBackgroundWorkAsync(IMediumSession mediumSession, ICommunicationQueue queue, ICommandProcessing commandProcessing);
        void WaitForBackgroundWork();
        bool EnterLockBoundary();
        void ExitLockBoundary(bool lockWasTaken);
        bool HasUncompletedItems { get; }
        bool HasAnyItems { get; }
        bool HasUncompletedBackgroundItems { get; }
        BackgroundOperationState BackgroundOperationState { get; }
        public bool IsBusyBackground { get; }
        public bool IsBusy { get; }
        Task ProcessQueuedItemsAsync();
    }

    internal interface IPortQueueFactory
    {
        /// <summary>
        /// Receives the port name along with an ICommunicationQueueEventTrigger, whose methods
        /// raise per-port new-items and state-change events.
        /// </summary>
        IPortQueue CreatePortQueue(string port, ICommunicationQueueEventTrigger communicationQueue);
    }
}
