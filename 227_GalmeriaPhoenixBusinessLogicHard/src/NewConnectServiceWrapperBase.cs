/*
 * Adds a connect-flow mode to the HAL wrappers, switched on by PrepareForConnectFlow and off by
 * ConnectFlowFinished. While it is on, the Run* helpers skip the ActionQueue and start the HAL
 * call on the thread pool, so several calls can run side by side. While it is off, they queue the
 * call under the given context and return the task the queued work yields, with failures handled
 * by the base class's WaitTask or BlockingWaitTask. During connect flow HandleException still logs
 * failures, but ShouldInformApplication returns false, so no crash action is queued and faults and
 * cancellations reach the caller instead.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic.ActionQueue;

    internal class NewConnectServiceWrapperBase<T> : ServiceWrapperBase<T>, ILoggable, ISupportsNewConnectFlow
        where T : class
    {
        /// <summary>
        /// Set and cleared only by PrepareForConnectFlow and ConnectFlowFinished, and read at the
        /// start of each Run* call, so a call that was already queued keeps its queued path.
        /// </summary>
        private bool isConnectFlowActive;

        public ILogging Logging { get; private set; }

        protected NewConnectServiceWrapperBase(IActionQueue actionQueue, T service, ILogging logging)
            : base(actionQueue, service)
        {
            this.Logging = logging;
        }

        /// <summary>
        /// Outside connect flow the returned task comes from WaitTask: a HAL fault is logged and
        /// swallowed, a cancellation propagates, and a null queue Result becomes an already
        /// completed task.
        /// </summary>
        protected Task RunActionAsyncWait(Func<Task> action, string contextId, [CallerMemberName] string caller = "")
        {
            if (this.isConnectFlowActive)
            {
                return this.RunTask(action, caller);
            }

            return this.ActionQueue.QueueFunction(contextId, async () =>
            {
                var task = action();
                await this.WaitTask(this, task, caller).ConfigureAwait(false);
            }).Result ?? Task.CompletedTask;
        }

        protected Task RunActionAsyncNoWait(Func<Task> action, string contextId, [CallerMemberName] string caller = "")
        {
            if (this.isConnectFlowActive)
            {
                return this.RunTask(action, caller);
            }

            // The queued task is discarded, so the caller gets a completed task at once and never
            // sees the HAL call's outcome. Failures are handled only by WaitTask inside the queued
            // work.
            _ = this.ActionQueue.QueueFunction(contextId, async () =>
            {
                var task = action();
                await this.WaitTask(this, task, caller).ConfigureAwait(false);
            });

            return Task.CompletedTask;
        }

        /// <summary>
        /// Used by both Run*Action helpers in connect flow. The exception is logged through
        /// HandleException and then rethrown, so the returned task fails just as the HAL task did.
        /// </summary>
        private Task RunTask(Func<Task> action, string caller = "")
        {
            return Task.Run(async () =>
            {
                var task = action();

                try
                {
                    await task.ConfigureAwait(false);
                }
                catch (Exception)
                {
                    this.HandleException(this, task, caller);
                    throw;
                }
            });
        }

        protected Task RunBlockingActionAsync(Func<Task> action, string contextId, [CallerMemberName] string caller = "")
        {
            if (this.isConnectFlowActive)
            {
                // When the connect flow is trying to connect HAL calls are not queued in ActionQueue so that calls can be executed in parallell
                // There is still a lock inside HAL but when there is a timeout elsewhere we dont want to block more
                return Task.Run(async () =>
                {
                    var task = action();

                    try
                    {
                        await task.ConfigureAwait(false);
                    }
                    catch (Exception)
                    {
                        this.HandleException(this, task, caller);
                        throw;
                    }
                });
            }

            return this.ActionQueue.QueueFunction(contextId, () =>
            {
                var task = action();

                // The queued work blocks for up to 60000 ms on the HAL task. On timeout, Wait
                // returns false without throwing and the still-running task is returned. A faulted
                // task is logged and returned still faulted, so the caller sees the fault.
                return this.BlockingWaitTask(this, task, caller, 60000);
            }).Result ?? Task.CompletedTask;
        }

        /// <summary>
        /// requestTaskCancellationPropagation only affects the queued path. When it is false, a
        /// canceled HAL call yields default(TResult), e.g. 0 for an int, just as a faulted one
        /// does.
        /// </summary>
        protected Task<TResult> RunFunctionAsync<TResult>(Func<Task<TResult>> function, string contextId, [CallerMemberName] string caller = "", bool requestTaskCancellationPropagation = false)
        {
            if (this.isConnectFlowActive)
            {
                return Task.Run(async () =>
                {
                    var task = function();
                    TResult result = default;

                    try
                    {
                        result = await task.ConfigureAwait(false);
                    }
                    catch (Exception)
                    {
                        this.HandleException(this, task, caller);
                        throw;
                    }

                    return result;
                });
            }
            else
            {
                var tmpTask = this.ActionQueue.QueueFunction(contextId, async () =>
                {
                    var task = function();
                    return await this.WaitTask(this, task, caller, requestTaskCancellationPropagation).ConfigureAwait(false);
                }).Result;

                // If the queue produced no inner task, the caller gets default(TResult) rather
                // than a null task.
                tmpTask ??= Task.FromResult(default(TResult));

                return tmpTask;
            }
        }

        public void PrepareForConnectFlow()
        {
            this.isConnectFlowActive = true;
        }

        public void ConnectFlowFinished()
        {
            this.isConnectFlowActive = false;
        }

        protected override bool ShouldInformApplication(Task task)
        {
            // When in connect flow we don't want to crash application, HAL might fall back to DFU and
            // we don't want that. Looking for any exceptions or canceled tasks while connecting will
            // cause disconnect flow but not crash.
            return !this.isConnectFlowActive && base.ShouldInformApplication(task);
        }
    }
}
