/*
 * Declares a tree node that holds one work item and its current WorkItemState. MoveNext applies a
 * WorkItemCommand and returns a WorkItemState. The factory pairs each item with a state machine
 * over these types.
 */
using Syrora.MpHal.ChipService.StateMachine;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.Queue
{
    internal interface IWorkItemNode
    {
        WorkItemState CurrentState { get; }
        WorkItem WorkItem { get; }
        WorkItemState MoveNext(WorkItemCommand command);

        IList<IWorkItemNode> Children { get; set;}
    }

    internal interface IWorkItemNodeFactory
    {
        IWorkItemNode Create(WorkItem item, StateMachine<WorkItemState, WorkItemCommand> stateMachine);
    }
}
