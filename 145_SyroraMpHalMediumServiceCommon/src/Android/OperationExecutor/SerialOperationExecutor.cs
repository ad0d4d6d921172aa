/*
 * Runs Bluetooth LE commands for one executor key strictly one at a time. Commands, responses and
 * timeouts all enter one action-block queue. OnMessageReceived dispatches each message to a
 * handler that replaces the single ExecutorState value. After each message, TryExecuteNextCommands
 * starts pending commands while the state allows it. Before a command runs, every response filter
 * may rewrite it, and each filter may also react to a response by putting a command at the head of
 * the pending list. Each started command schedules a timeout, which comes back through the same
 * queue.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android.ActionBlockAdapter;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.CommandResponseFilters;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.State;
using Syrora.MpHal.MediumService.Common.Android.Schedule;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor
{
    internal sealed class SerialOperationExecutor
    {
        /// <summary>
        /// Order matters: FilterCommand applies these in list order, and HandleResponse inserts
        /// each filter's command at the head in the same order.
        /// </summary>
        private readonly IList<ICommandResponseFilter> filters;
        private readonly IActionBlock<BluetoothExecutorMessage> messageQueue;
        private readonly IScheduledTaskFactory scheduledTaskFactory;
        private readonly ILogger logger;
        /// <summary>
        /// Starts in the state that can dequeue pending commands, with nothing queued.
        /// </summary>
        private ExecutorState state = new NonExecutingExecutorState(new List<BluetoothCommand>());
        private readonly string deviceAddress;

        /// <summary>
        /// Type name of the last response or timeout message handled; commands do not update it.
        /// </summary>
        internal string Context { get; private set; }

        internal ExecutorState ExecutorStateType => state;
        
        public SerialOperationExecutor(
            IList<ICommandResponseFilter> filters,
            IActionBlockFactory actionBlockFactory,
            IScheduledTaskFactory scheduledTaskFactory,
            ILoggerProvider? loggerProvider,
            string deviceAddress)
        {
            this.filters = filters ?? throw new ArgumentNullException(nameof(filters));
            this.scheduledTaskFactory = scheduledTaskFactory ?? throw new ArgumentNullException(nameof(scheduledTaskFactory));

            messageQueue = actionBlockFactory.Create<BluetoothExecutorMessage>(OnMessageReceived);
            this.deviceAddress = deviceAddress;
            this.logger = loggerProvider?.GetLogger(this.GetType().ToString());
            logger?.Info(() => $"[SerialOperationExecutor] {deviceAddress} is created");
        }

        internal void PostMessage(BluetoothExecutorMessage message)
        {
            messageQueue.Post(message);
        }

        public async Task CloseAsync()
        {
            var disposeCommand = new DisposeCommand();

            // With an empty queue and no command in flight nothing can still need a reply, so the
            // block is completed directly without a dispose round trip.
            if (messageQueue.InputCount > 0 || state.Match(_ => false, _ => true, _ => false))
            {
                var res = messageQueue.Post(disposeCommand);

                if (res)
                {
                    try
                    {
                        // Waits until the dispose command has passed through the queue behind
                        // everything already posted. The block is completed only after that.
                        await disposeCommand.ResultTask.ConfigureAwait(false);
                    }
                    catch (AggregateException ex)
                    {
                        // Flatten merges nested AggregateExceptions, so the caller gets one flat
                        // exception listing all inner errors.
                        throw ex.Flatten();
                    }

                    messageQueue.Complete();
                }
                else
                {
                    disposeCommand.Fail(FailureReason.Other, BluetoothGattStatus.None);
                    logger?.Error($"[SerialOperationExecutor] DisposeCommand call on already disposed instance.");
                }
            }
            else
            {
                messageQueue.Complete();
            }
        }

        internal Task<T> PostCommandAsync<T>(BluetoothCommand<T> command)
        {
            // Post returning false is treated as a closed executor, as the log text shows.
            var res = messageQueue.Post(command);

            if (!res)
            {
                logger?.Debug(() => $"[SerialOperationExecutor] command {command.GetType().Name} call on already disposed instance.");
                // Fail is called before ResultTask is returned, so a rejected post does not hand
                // back the task of a command that was never queued.
                command.Fail(FailureReason.Other, BluetoothGattStatus.None);
            }

            return command.ResultTask;
        }

        internal Task<T> PostCommandAsync<T>(Func<BluetoothCommand<T>> createCommand)
        {
            // The factory runs only here, after the pool has chosen the executor.
            var command = createCommand();

            return this.PostCommandAsync(command);
        }

        private void OnMessageReceived(BluetoothExecutorMessage message)
        {
            // Exceptions are logged and swallowed, so the handler returns normally for every
            // message. Messages of any other type are ignored.
            try
            {
                // Dispatch
                switch (message)
                {
                    case BluetoothCommand command:
                        this.HandleCommand(command);
                        break;
                    case BluetoothResponse response:
                        this.Context = response.GetType().Name;
                        this.HandleResponse(response);
                        break;
                    case TimeoutMessage timeoutMessage:
                        this.Context = timeoutMessage.GetType().Name;
                        this.HandleTimeout(timeoutMessage);
                        break;
                }
            }
            catch (Exception ex)
            {
                logger?.Debug(() => $"[SerialOperationExecutor] {deviceAddress} Exception {ex.Message} thrown when processing message. {ex.StackTrace}.");
            }
        }

        private void HandleCommand(BluetoothCommand command)
        {
            // The command always joins the pending list first. It starts at once only if the
            // current state lets TryExecuteNextCommands dequeue it.
            state = this.TryExecuteNextCommands(state.EnqueueCommand(command));
        }

        private void HandleResponse(BluetoothResponse response)
        {
            // Apply filters
            foreach (var responseFilter in filters)
            {
                var newCommand = responseFilter.OnResponse(response);

                // An empty result from a filter leaves the state unchanged. With filters A then B
                // both returning commands, B's command is inserted last and so sits ahead of A's.
                this.state = newCommand.Match(
                    command => this.state.InsertAtHead(command),
                    () => this.state);
            }

            // Handle response
            this.state = this.state.Match(
                s => s,
                s => s.OnResponse(response),
                s => s);

            // Execute pending command (if any)
            this.state = this.TryExecuteNextCommands(this.state);
        }

        private void HandleTimeout(TimeoutMessage message)
        {
            // The timeout message carries the id of the command it was scheduled for.
            // OnTimeoutReceived decides what that means for the running command.
            this.state = this.state.Match<ExecutorState>(
                s => s,             // Already executed command, ignore timeout.
                s =>
                {
                    var newState = s.OnTimeoutReceived(message);

                    // The warning is logged only when the timeout moves the state back to the
                    // dequeuing state, meaning the running command was ended by it.
                    newState.Match(
                        _ => { logger?.Warn(FormattableString.Invariant($"[SerialOperationExecutor] {deviceAddress} Timed out executed command with {s.ExecutedCommand.Id}. Command = {s.ExecutedCommand}")); },
                        _ => { },
                        _ => { });

                    return newState;
                },
                s => s);

            // Execute pending command (if any)
            this.state = this.TryExecuteNextCommands(this.state);
        }

        private IExecuteAction FilterCommand(IExecuteAction action, int filterIdx)
        {
            // Recursion ends after the last filter. For 3 filters the indexes run 0, 1, 2, then 3
            // returns the action.
            if (filterIdx >= filters.Count)
            {
                return action;
            }

            // An empty action skips the remaining filters. If filter 0 empties it, filters 1 and 2
            // never see it.
            if (action.IsEmpty)
            {
                return action;
            }

            //Execute filter
            var filterAction = filters[filterIdx].OnExecuteCommand(action);

            return FilterCommand(filterAction, filterIdx + 1);
        }

        private ExecutorState TryExecuteNextCommands(ExecutorState currentState)
        {
            return currentState.Match<ExecutorState>(
                s =>
                {
                    // Only the dequeuing state gets here. TryDequeuePendingCommand returns the
                    // next command, if any, together with the state without it.
                    var (commandToProcess, newState) = s.TryDequeuePendingCommand();
                    return commandToProcess.Match<ExecutorState>(
                        c =>
                        {
                            var action = new ExecuteAction(c);
                            var filteredAction = this.FilterCommand(action, 0);
                            // The recursion keeps dequeuing while Execute returns the dequeuing
                            // state again. It stops when another state is returned or the pending
                            // list is empty.
                            return this.TryExecuteNextCommands(
                                newState.Execute(filteredAction, ScheduleTimeout));
                        },
                        () => newState);
                },
                s => s,
                s => s);
        }

        private void ScheduleTimeout(BluetoothCommand command)
        {
            var timeoutMessage = new TimeoutMessage(command.Id);
            // The timeout is posted back into this executor's own queue, so it is handled in order
            // with commands and responses.
            this.scheduledTaskFactory.CreateDelayTask(command.Timeout, () => this.PostMessage(timeoutMessage));
        }
    }
}
