/*
 * Declares a per-port work queue for chip commands that raises state-change notifications and a
 * NewItemsReady event, and that must be disposed. Commands are enqueued as one WorkItem per port.
 * A ready item is then fetched, moved through WorkItemCommand transitions and finalized. Pending
 * background commands can be inspected, finished or processed. EnterLockBoundary's bool result is
 * passed back to ExitLockBoundary for the same port.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.StateMachine;

namespace Syrora.MpHal.ChipService.Queue
{
    internal interface ICommunicationQueue : INotifyStateChanged<CommunicationQueueStateEventArgs>, IDisposable
    {
        WorkItem Enqueue(string port, CommandMode commandMode, params ChipCommand[] commands);
        CommunicationWorkItem GetWorkItemReadyForProcessing(string port);
        void FinalizeProcessItem(WorkItem workItem, bool interruptible);
        WorkItemState ChangeState(WorkItem workItem, WorkItemCommand command);
        bool EnterLockBoundary(string port);
        void ExitLockBoundary(string port, bool lockWasTaken);
        bool IsBackgroundQueueOnPortBusy(string port);
        bool IsQueueOnPortBusy(string port);
        bool TryGetPendingBackgroundCommands(string port, out IEnumerable<ChipCommand> commands);
        Task FinishBackgroundWorkAsync(IMediumSession mediumSession, string port, ICommandProcessing commandProcessing);
        Task ProcessQueuedItemsAsync(string port);
        void ClearQueue(string port);
        void Close(string port);
        event EventHandler<NewItemsReadyEventArgs> NewItemsReady;
    }
}
