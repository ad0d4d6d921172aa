/*
 * Base of the executor's state machine, holding the queue of commands not yet started. States hand
 * the same list instance to the next state on each transition, so changes made in one state are
 * seen by the next. Callers branch on the concrete state through Match instead of type checks.
 */
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.State
{
    internal abstract class ExecutorState
    {
        protected ExecutorState(List<BluetoothCommand> pendingCommands)
        {
            this.pendingCommands = pendingCommands;
        }

        /// <summary>
        /// Appends to the tail and returns this. DisposedExecutorState overrides it to fail the
        /// command instead of queueing it.
        /// </summary>
        public virtual ExecutorState EnqueueCommand(BluetoothCommand command)
        {
            pendingCommands.Add(command);
            return this;
        }
        /// <summary>
        /// Puts the command in front of all queued ones, so it is the next to be dequeued.
        /// </summary>
        public ExecutorState InsertAtHead(BluetoothCommand command)
        {
            pendingCommands.Insert(0, command);
            return this;
        }
        /// <summary>
        /// Exactly one callback runs, chosen by the concrete state; the generic overload returns
        /// that callback's value.
        /// </summary>
        public abstract void Match(Action<NonExecutingExecutorState> onNonExecuting, Action<ExecutingExecutorState> onExecuting, Action<DisposedExecutorState> disposed);
        public abstract T Match<T>(Func<NonExecutingExecutorState, T> onNonExecuting, Func<ExecutingExecutorState, T> onExecuting, Func<DisposedExecutorState, T> disposed);
        /// <summary>
        /// Shared with whichever state object is created next from this one.
        /// </summary>
        protected readonly List<BluetoothCommand> pendingCommands;
    }
}
