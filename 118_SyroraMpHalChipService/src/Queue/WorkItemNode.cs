/*
 * Pairs a work item with the state machine that tracks it; state reads and transitions go straight
 * to that machine, and text formatting is delegated to the work item.
 */
namespace Syrora.MpHal.ChipService.Queue
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Syrora.MpHal.ChipService.StateMachine;

    internal class WorkItemNode : IWorkItemNode, IFormattable
    {
        private readonly StateMachine<WorkItemState, WorkItemCommand> stateMachine;

        internal WorkItemNode(WorkItem item, StateMachine<WorkItemState, WorkItemCommand> stateMachine)
        {
            this.WorkItem = item;
            this.stateMachine = stateMachine;
        }

        public WorkItemState CurrentState => this.stateMachine.CurrentState;

        public WorkItem WorkItem { get; }

        /// <summary>
        /// Starts as null; WorkItemsBuilder fills it when consecutive HICommandPackageChipCommand
        /// items are bundled under this node.
        /// </summary>
        public IList<IWorkItemNode> Children { get; set; }

        public int BundlingIdentifier { get; set; }

        public WorkItemState MoveNext(WorkItemCommand command)
        {
            return this.stateMachine.MoveNext(command);
        }

        public override string ToString()
        {
            return this.ToString(null, CultureInfo.InvariantCulture);
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            return this.WorkItem.ToString(format, formatProvider);
        }
    }
}
