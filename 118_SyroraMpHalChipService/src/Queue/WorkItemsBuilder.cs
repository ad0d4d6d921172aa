namespace Syrora.MpHal.ChipService.Queue
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Syrora.MpHal.ChipService.ChipCommands;
    using Syrora.MpHal.ChipService.StateMachine;
    using Syrora.MpHal.LoggingInterface;

    internal class WorkItemsBuilder
    {
        /// <summary>
        /// Bundles first, then groups runs of mergeable nodes into batches. Example: A1, A2, B
        /// gives [A1, A2] and [B] when A1 and A2 each hold one mergeable command of the same name.
        /// </summary>
        internal static IList<CommunicationWorkItem> Create(
            IList<IWorkItemNode> readyWorkItems,
            Action<IWorkItemNode> setMergeState,
            CancellationToken token,
            ILogger logger = null)
        {
            HandleBundling(readyWorkItems, logger);

            IList<CommunicationWorkItem> operationItems = new List<CommunicationWorkItem>();
            var workItems = new List<IWorkItemNode>();
            for (var i = 0; i < readyWorkItems.Count; i++)
            {
                // An AwaitOtherTask node is always carried into the next batch without being set
                // to Merging.
                if (readyWorkItems[i].CurrentState == WorkItemState.AwaitOtherTask)
                {
                    workItems.Add(readyWorkItems[i]);
                }
                else if (IsMergable(readyWorkItems, i))
                {
                    setMergeState.Invoke(readyWorkItems[i]);
                    workItems.Add(readyWorkItems[i]);
                }
                else
                {
                    // Ends the current batch at this node; trailing nodes that are only mergeable
                    // or waiting are never placed in a batch.
                    workItems.Add(readyWorkItems[i]);
                    operationItems.Add(new CommunicationWorkItem(workItems, token));
                    workItems = new List<IWorkItemNode>();
                }
            }

            return operationItems;
        }

        /// <summary>
        /// Is this work item mergable with the next one.
        /// </summary>
        /// <param name="currentIndex">Index in <see cref="readyOperationItems"/> of the item to check.</param>
        /// <param name="readyOperationItems">List of operations ready to perform.</param>
        /// <returns>True if mergable.</returns>
        private static bool IsMergable(IList<IWorkItemNode> readyOperationItems, int currentIndex)
        {
            var nextItemIsSameType = VerifyNextItemIsSameType(readyOperationItems, currentIndex);
            var onlyOneCommandInList = VerifyOnlyOneCommandInList(readyOperationItems[currentIndex].WorkItem);
            var commandAllowsMerging = VerifyCommandAllowsMerging(readyOperationItems[currentIndex].WorkItem);

            var workItemIsMergable = nextItemIsSameType && onlyOneCommandInList && commandAllowsMerging;

            return workItemIsMergable;
        }

        /// <summary>
        /// Verify that there is only one command inside the workItem.
        /// </summary>
        /// <param name="readyOperationItem">The workItem where the ChipCommands should be verified.</param>
        /// <returns>True if only one ChipCommand.</returns>
        private static bool VerifyOnlyOneCommandInList(WorkItem readyOperationItem)
        {
            if (readyOperationItem.Commands == null || readyOperationItem.Commands.Length != 1)
            {
                return false;
            }

            return true;
        }

        private static bool VerifyCommandAllowsMerging(WorkItem readyOperationItem)
        {
            if (readyOperationItem.Commands == null || !readyOperationItem.Commands.Any())
            {
                return false;
            }

            return readyOperationItem.Commands.First().IsMergable;
        }

        /// <summary>
        /// Verify if the next item in the list is the same type as current index.
        /// </summary>
        /// <param name="readyOperationItems">List of items to work on.</param>
        /// <param name="index">Index to check against.</param>
        /// <returns>True if next item can be merged with it.</returns>
        private static bool VerifyNextItemIsSameType(IList<IWorkItemNode> readyOperationItems, int index)
        {
            // Compares only the first command names; an item without commands has no name to match.
            return index < readyOperationItems.Count - 1 &&
                    readyOperationItems[index].WorkItem.Commands?.FirstOrDefault()?.Name == readyOperationItems[index + 1].WorkItem.Commands?.FirstOrDefault()?.Name;
        }

        private static void HandleBundling(IList<IWorkItemNode> readyItems, ILogger logger)
        {
            // The inner loop moves i past the bundled children, so a child never becomes a parent
            // in the same pass.
            for (var i = 0; i < readyItems.Count; i++)
            {
                if (IsItemBundable(readyItems, i) && IsNextItemBundable(readyItems, i))
                {
                    var parentBundlingNode = readyItems[i];
                    parentBundlingNode.Children = parentBundlingNode.Children ?? new List<IWorkItemNode>();
                    // The child count is taken before adding so only new children are logged when
                    // a parent is bundled again.
                    var originalCount = parentBundlingNode.Children.Count;

                    // first operation in a possible series of bundles
                    do
                    {
                        ++i;
                        AddBundlingChild(parentBundlingNode, readyItems[i], logger);
                    }
                    while (IsNextItemBundable(readyItems, i));

                    if (originalCount < parentBundlingNode.Children.Count && logger != null)
                    {
                        logger.Debug(() =>
                            $"Bundling - {parentBundlingNode.WorkItem.SequentialNumber} includes: {string.Join(", ", parentBundlingNode.Children.Select(child => child.WorkItem.SequentialNumber))}");
                    }
                }
            }
        }

        private static bool IsItemBundable(IList<IWorkItemNode> items, int index)
        {
            // An item with no commands is never bundled; Commands must not be null.
            return items[index].WorkItem.Commands.FirstOrDefault() is HICommandPackageChipCommand;
        }

        private static bool IsNextItemBundable(IList<IWorkItemNode> items, int index)
        {
            return index + 1 < items.Count && IsItemBundable(items, index + 1);
        }

        private static void AddBundlingChild(IWorkItemNode parentBundlingNode, IWorkItemNode childBundlingNode, ILogger logger)
        {
            if (parentBundlingNode != null && childBundlingNode != null &&
                !parentBundlingNode.Children.Any(child => child.WorkItem.SequentialNumber == childBundlingNode.WorkItem.SequentialNumber))
            {
                parentBundlingNode.Children.Add(childBundlingNode);
            }
        }
    }
}
