/*
 * Defines the lifecycle of a background work item as a fixed table that maps each (current state,
 * command) pair to the next state, and hands it to the StateMachine base through StateTransitions.
 * The machine starts in WaitForBackgroundPersistReady. A persist signal moves it to Ready and a
 * forced persist to ReadyNotInterruptible, and from either of those it runs through Processing to
 * Completed or Error. Suspend aborts a waiting, Ready or Processing item, while Resume sends an
 * Aborted item back to waiting. This table defines no next state for any pair it does not list.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.StateMachine;

/// <summary>
/// In ReadyNotInterruptible every listed command except BeginExecute maps back to the same state,
/// so once persistence is forced the item cannot be aborted and only execution moves it on.
/// </summary>
internal sealed class BackgroundWorkItemStateMachine : StateMachine<WorkItemState, WorkItemCommand>
{
    /// <summary>
    /// The initial state goes to the base constructor and the table is filled straight away, so the
    /// machine is usable as soon as it is built.
    /// </summary>
    public BackgroundWorkItemStateMachine() : base(WorkItemState.WaitForBackgroundPersistReady) => SetupTransitions();

    /// <summary>
    /// Completed and Error list only Suspend, mapped to themselves, so a late suspend leaves a
    /// finished item unchanged. An Aborted item can be revived by Resume, can go straight to Ready
    /// or ReadyNotInterruptible, or can end in Error through Fails.
    /// </summary>
    protected override void SetupTransitions()
    {
        // Example path: WaitForBackgroundPersistReady plus ReadyForBackgroundPersist gives Ready,
        // then BeginExecute gives Processing, then EndExecute gives Completed, while Fails from
        // Processing gives Error instead.
        var transitions = new Dictionary<Transition<WorkItemState, WorkItemCommand>, WorkItemState>
        {
            //transitions from state WaitForBackgroundPersistReady
            { new Transition<WorkItemState, WorkItemCommand>(WorkItemState.WaitForBackgroundPersistReady, WorkItemCommand.ReadyForBackgroundPersist), WorkItemState.Ready },
            { new Transition<WorkItemState, WorkItemCommand>(WorkItemState.WaitForBackgroundPersistReady, WorkItemCommand.ForceBackgroundPersist), WorkItemState.ReadyNotInterruptible },
            { new Transition<WorkItemState, WorkItemCommand>(WorkItemState.WaitForBackgroundPersistReady, WorkItemCommand.Resume), WorkItemState.WaitForBackgroundPersistReady },
            { new Transition<WorkItemState, WorkItemCommand>(WorkItemState.WaitForBackgroundPersistReady, WorkItemCommand.Suspend), WorkItemState.Aborted },
            // transitions from state Ready
            { new Transition<WorkItemState, WorkItemCommand>(WorkItemState.Ready, WorkItemCommand.BeginExecute), WorkItemState.Processing },
            { new Transition<WorkItemState, WorkItemCommand>(WorkItemState.Ready, WorkItemCommand.Suspend), WorkItemState.Aborted },
            { new Transition<WorkItemState, WorkItemCommand>(WorkItemState.Ready, WorkItemCommand.Resume), WorkItemState.Ready },
            { new Transition<WorkItemState, WorkItemCommand>(WorkItemState.Ready, WorkItemCommand.ReadyForBackgroundPersist), WorkItemState.Ready },
            { new Transition<WorkItemState, WorkItemCommand>(WorkItemState.Ready, WorkItemCommand.ForceBackgroundPersist), WorkItemState.ReadyNotInterruptible },
            // transitions from state Ready not interruptible
            { new Transition<WorkItemState, WorkItemCommand>(WorkItemState.ReadyNotInterruptible, WorkItemCommand.BeginExecute), WorkItemState.Processing },
            { new Transition<WorkItemState, WorkItemCommand>(WorkItemState.ReadyNotInterruptible, WorkItemCommand.Suspend), WorkItemState.ReadyNotInterruptible },
            { new Transition<WorkItemState, WorkItemCommand>(WorkItemState.ReadyNotInterruptible, WorkItemCommand.Resume), WorkItemState.ReadyNotInterruptible },
            { new Transition<WorkItemState, WorkItemCommand>(WorkItemState.ReadyNotInterruptible, WorkItemCommand.ReadyForBackgroundPersist), WorkItemState.ReadyNotInterruptible },
            { new Transition<WorkItemState, WorkItemCommand>(WorkItemState.ReadyNotInterruptible, WorkItemCommand.ForceBackgroundPersist), WorkItemState.ReadyNotInterruptible },
            // transitions from state Aborted
            { new Transition<WorkItemState, WorkItemCommand>(WorkItemState.Aborted, WorkItemCommand.Resume), WorkItemState.WaitForBackgroundPersistReady },
            { new Transition<WorkItemState, WorkItemCommand>(WorkItemState.Aborted, WorkItemCommand.Suspend), WorkItemState.Aborted },
            { new Transition<WorkItemState, WorkItemCommand>(WorkItemState.Aborted, WorkItemCommand.ReadyForBackgroundPersist), WorkItemState.Ready },
            { new Transition<WorkItemState, WorkItemCommand>(WorkItemState.Aborted, WorkItemCommand.ForceBackgroundPersist), WorkItemState.ReadyNotInterruptible },
            { new Transition<WorkItemState, WorkItemCommand>(WorkItemState.Aborted, WorkItemCommand.Fails), WorkItemState.Error },
            // transitions from state Processing state
            { new Transition<WorkItemState, WorkItemCommand>(WorkItemState.Processing, WorkItemCommand.EndExecute), WorkItemState.Completed },
            { new Transition<WorkItemState, WorkItemCommand>(WorkItemState.Processing, WorkItemCommand.Fails), WorkItemState.Error },
            { new Transition<WorkItemState, WorkItemCommand>(WorkItemState.Processing, WorkItemCommand.Suspend), WorkItemState.Aborted },
            // transitions from state Completed
            { new Transition<WorkItemState, WorkItemCommand>(WorkItemState.Completed, WorkItemCommand.Suspend), WorkItemState.Completed },
            // transitions from state Error
            { new Transition<WorkItemState, WorkItemCommand>(WorkItemState.Error, WorkItemCommand.Suspend), WorkItemState.Error },
        };
        // The whole table is published to the base property in one assignment, after it is fully
        // built.
        StateTransitions = transitions;
    }
}
