/*
 * Builds a WorkItemNode from a work item and the state machine chosen by the caller.
 */
namespace Syrora.MpHal.ChipService.Queue
{
    using Syrora.MpHal.ChipService.StateMachine;

    internal class WorkItemNodeFactory : IWorkItemNodeFactory
    {
        public IWorkItemNode Create(WorkItem item, StateMachine<WorkItemState, WorkItemCommand> stateMachine)
        {
            return new WorkItemNode(item, stateMachine);
        }
    }
}
