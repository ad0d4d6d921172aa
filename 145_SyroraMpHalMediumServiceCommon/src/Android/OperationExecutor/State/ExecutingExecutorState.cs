/*
 * State in which one command has started and awaits its response. Each response is offered only to
 * that command; when it reports a match, or when that command's timeout arrives, the executor
 * moves back to NonExecutingExecutorState. The pending list is passed on unchanged, so queued
 * commands survive the transition.
 */
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.State
{
    internal class ExecutingExecutorState : ExecutorState
    {
        public BluetoothCommand ExecutedCommand { get; }
    
        public ExecutingExecutorState(BluetoothCommand executedCommand, List<BluetoothCommand> pendingCommands) : base(pendingCommands)
        {
            ExecutedCommand = executedCommand;
        }

        public ExecutorState OnResponse(BluetoothResponse response)
        {
            var responseStatus = ExecutedCommand.OnResponse(response);
            // On a match, the same list instance is handed to the next state. NoMatch keeps this
            // state, so unrelated responses do not end the command.
            if (responseStatus == ResponseProcessingStatus.MatchedCommand) return new NonExecutingExecutorState(pendingCommands);
            return this;
        }

        public ExecutorState OnTimeoutReceived(TimeoutMessage timeoutMessage)
        {
            // A timeout carrying another Id, for example from a command that already finished,
            // leaves the state unchanged.
            if (ExecutedCommand.Id == timeoutMessage.Guid)
            {
                ExecutedCommand.Fail(FailureReason.Timeout, BluetoothGattStatus.None);
                return new NonExecutingExecutorState(pendingCommands);
            }

            return this;
        }

        public override void Match(Action<NonExecutingExecutorState> onNonExecuting, Action<ExecutingExecutorState> onExecuting, Action<DisposedExecutorState> disposed)
        {
            onExecuting(this);
        }

        public override T Match<T>(Func<NonExecutingExecutorState, T> onNonExecuting, Func<ExecutingExecutorState, T> onExecuting, Func<DisposedExecutorState, T> disposed)
        {
            return onExecuting(this);
        }

        public override string ToString()
        {
            return FormattableString.Invariant($"Executing {ExecutedCommand} Device: {ExecutedCommand.Device.Address} Port: {ExecutedCommand.Device.Address}. There are {pendingCommands.Count} pending commands.");
        }
    }
}
