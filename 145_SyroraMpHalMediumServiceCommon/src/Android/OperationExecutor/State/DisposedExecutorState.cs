using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.State
{
    /// <summary>
    /// Executor state that signals that this command executor uses no resources and is marked for deletion.
    /// </summary>
    internal class DisposedExecutorState : ExecutorState
    {
        /// <summary>
        /// Moves pending commodes to a Disposed state. 
        /// </summary>
        /// <param name="pendingCommands">Pending commands that will be move into this state.</param>
        public DisposedExecutorState(List<BluetoothCommand> pendingCommands) : base(new List<BluetoothCommand>())
        {
            // Every command still waiting is failed at once, so no caller's result task is left
            // waiting on an executor that will never run it.
            foreach (var bluetoothCommand in pendingCommands)
            {
                bluetoothCommand.Fail(FailureReason.Other, BluetoothGattStatus.None);
            }
        }

        /// <summary>
        /// Commands that arrive after disposal are failed immediately instead of queued, and the
        /// state stays disposed.
        /// </summary>
        public override ExecutorState EnqueueCommand(BluetoothCommand command)
        {
            command.Fail(FailureReason.Other, BluetoothGattStatus.None);
            return this;
        }
    
        public override void Match(Action<NonExecutingExecutorState> onNonExecuting, Action<ExecutingExecutorState> onExecuting, Action<DisposedExecutorState> disposed)
        {
            disposed(this);
        }

        public override T Match<T>(Func<NonExecutingExecutorState, T> onNonExecuting, Func<ExecutingExecutorState, T> onExecuting, Func<DisposedExecutorState, T> disposed)
        {
            return disposed(this);
        }
    }
}
