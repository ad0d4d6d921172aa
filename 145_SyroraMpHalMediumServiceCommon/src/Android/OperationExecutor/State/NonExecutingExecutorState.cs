/*
 * Idle state that starts commands. TryDequeuePendingCommand takes the head of the queue. Execute
 * queues any remaining commands of an action at the front, runs its first command, and picks the
 * next state from the result. An immediate command keeps this state, a DisposeCommand switches to
 * DisposedExecutorState, and a command that waits for a response schedules its timeout and
 * switches to ExecutingExecutorState.
 */
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.CommandResponseFilters;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands;
using Syrora.MpHal.MediumService.Common.Android.Utils;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.State
{
    internal class NonExecutingExecutorState : ExecutorState
    {
        public NonExecutingExecutorState() : base(new List<BluetoothCommand>())
        {
        }

        public NonExecutingExecutorState(List<BluetoothCommand> pendingCommands) : base(pendingCommands)
        {
        }

        /// <summary>
        /// The list is changed in place and this is returned as nextState. An empty queue yields
        /// None and leaves the list untouched.
        /// </summary>
        public (Alternative<BluetoothCommand> command, NonExecutingExecutorState nextState) TryDequeuePendingCommand()
        {
            var bluetoothCommand = GetPendingQueueTop();
            if (bluetoothCommand == null)
            {
                return (Alternative.None<BluetoothCommand>(), this);
            }

            pendingCommands.Remove(bluetoothCommand);
            return (Alternative.Some(bluetoothCommand), this);
        }

        public ExecutorState Execute(IExecuteAction executeAction, Action<BluetoothCommand> scheduleCommandTimeout)
        {
            ArgumentNullException.ThrowIfNull(executeAction, nameof(executeAction));

            // This runs before the first command is checked, so remaining commands are queued even
            // when there is no first command. Example: pending [C], remaining [B1, B2] gives [B1,
            // B2, C].
            pendingCommands.InsertRange(0, executeAction.RemainingCommands);
            return executeAction.FirstCommand.Match<ExecutorState>(command =>
            {
                // Command.Execute may throw, for instance via BluetoothCommand's rethrow, and the
                // exception then leaves this method after the remaining commands were already
                // queued.
                var executionStatus = command.Execute();
                if (executionStatus == ExecutionStatus.Completed)
                {
                    // DisposedExecutorState fails every still-pending command with
                    // FailureReason.Other and keeps an empty queue.
                    if (command is DisposeCommand)
                        return new DisposedExecutorState(pendingCommands);

                    // After an immediate command, the executor stays idle and can dequeue the next
                    // command.
                    return this;
                }
                else // Command response is async
                {
                    // The timeout is scheduled before the state switches, and TimeoutMessage later
                    // matches it by the command's Id.
                    scheduleCommandTimeout(command);
                    return new ExecutingExecutorState(command, pendingCommands);
                }
            }, () => this);
        }

        public override void Match(Action<NonExecutingExecutorState> onNonExecuting, Action<ExecutingExecutorState> onExecuting, Action<DisposedExecutorState> disposed)
        {
            onNonExecuting(this);
        }

        public override T Match<T>(Func<NonExecutingExecutorState, T> onNonExecuting, Func<ExecutingExecutorState, T> onExecuting, Func<DisposedExecutorState, T> disposed)
        {
            return onNonExecuting(this);
        }

        public override string ToString()
        {
            return FormattableString.Invariant($"Not executing commands. There are {pendingCommands.Count} pending commands.");
        }

        private BluetoothCommand? GetPendingQueueTop()
        {
            return pendingCommands.FirstOrDefault();
        }
        
        private void AddCommandAtQueueHead(BluetoothCommand command)
        {
            pendingCommands.Insert(0, command);
        }
    }
}
