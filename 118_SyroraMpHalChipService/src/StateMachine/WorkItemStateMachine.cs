/*
 * Tracks a foreground work item through its states with a fixed transition table. MoveNext looks
 * up the pair of current state and command, and throws when the pair has no entry. A normal run
 * goes Ready, then BeginExecute to Processing, then EndExecute to Completed. EndExecute sent while
 * the item is still Ready throws "Invalid transition: Ready -> EndExecute".
 */
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.StateMachine;

/// <summary>
/// Life of a foreground work item: it is queued Ready, may be merged into the batch of another item
/// (AwaitOtherTask), runs (Processing) and ends Completed or Error; a suspended item is Aborted until
/// it is resumed.
/// </summary>
internal sealed class WorkItemStateMachine : StateMachine<WorkItemState, WorkItemCommand>
{
    /// <summary>
    /// SetupTransitions must run here. StateTransitions starts null, so MoveNext would fail before
    /// the table is built.
    /// </summary>
    public WorkItemStateMachine() : base(WorkItemState.Ready) => SetupTransitions();

    protected override void SetupTransitions()
    {
        // Suspend has an entry in every state, so suspending never throws, and Completed and Error
        // keep their state on it. Resume leaves Ready and AwaitOtherTask unchanged but throws in
        // Processing, Completed and Error. An Aborted item can only go back to Ready or move to
        // Error. Fails sent while an item is Ready throws.
        StateTransitions = new Dictionary<Transition<WorkItemState, WorkItemCommand>, WorkItemState>
        {
            { new(WorkItemState.Ready, WorkItemCommand.BeginExecute), WorkItemState.Processing },
            { new(WorkItemState.Ready, WorkItemCommand.Merging), WorkItemState.AwaitOtherTask },
            { new(WorkItemState.Ready, WorkItemCommand.Suspend), WorkItemState.Aborted },
            { new(WorkItemState.Ready, WorkItemCommand.Resume), WorkItemState.Ready },
            { new(WorkItemState.Ready, WorkItemCommand.EndBundled), WorkItemState.Completed },
            { new(WorkItemState.AwaitOtherTask, WorkItemCommand.Merging), WorkItemState.AwaitOtherTask },
            { new(WorkItemState.AwaitOtherTask, WorkItemCommand.BeginExecute), WorkItemState.Processing },
            { new(WorkItemState.AwaitOtherTask, WorkItemCommand.EndExecute), WorkItemState.Completed },
            { new(WorkItemState.AwaitOtherTask, WorkItemCommand.EndBundled), WorkItemState.Completed },
            { new(WorkItemState.AwaitOtherTask, WorkItemCommand.Fails), WorkItemState.Error },
            { new(WorkItemState.AwaitOtherTask, WorkItemCommand.Suspend), WorkItemState.Aborted },
            { new(WorkItemState.AwaitOtherTask, WorkItemCommand.Resume), WorkItemState.AwaitOtherTask },
            { new(WorkItemState.Processing, WorkItemCommand.EndExecute), WorkItemState.Completed },
            { new(WorkItemState.Processing, WorkItemCommand.Fails), WorkItemState.Error },
            { new(WorkItemState.Processing, WorkItemCommand.Suspend), WorkItemState.Aborted },
            { new(WorkItemState.Aborted, WorkItemCommand.Resume), WorkItemState.Ready },
            { new(WorkItemState.Aborted, WorkItemCommand.Suspend), WorkItemState.Aborted },
            { new(WorkItemState.Aborted, WorkItemCommand.Fails), WorkItemState.Error },
            { new(WorkItemState.Completed, WorkItemCommand.Suspend), WorkItemState.Completed },
            { new(WorkItemState.Completed, WorkItemCommand.EndBundled), WorkItemState.Completed },
            { new(WorkItemState.Error, WorkItemCommand.Suspend), WorkItemState.Error },
        };
    }
}
