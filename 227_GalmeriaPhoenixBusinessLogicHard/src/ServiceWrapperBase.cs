/*
 * Holds what all HAL wrappers share: the wrapped service, the ActionQueue, builders for the
 * context keys calls are queued under, and the failure handling around awaited HAL tasks. WaitTask
 * and BlockingWaitTask observe the HAL task and pass any exception to HandleException.
 * HandleException logs a plain cancellation at Debug and anything else at Error. When
 * ShouldInformApplication agrees, it sets Utils.HalCrashed and queues an action on the error
 * context that throws the task's exception, so the failure is raised there rather than to the
 * caller.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic.ActionQueue;

    internal class ServiceWrapperBase<T> where T : class
    {
        protected T Service { get; }

        protected IActionQueue ActionQueue { get; }

        protected ServiceWrapperBase(IActionQueue actionQueue, T service)
        {
            this.ActionQueue = actionQueue;
            this.Service = service;
        }

        /// <summary>
        /// Port and session are joined with no separator: port "P1" and session "abc" give
        /// "hal:P1abc", while SessionContext("abc") gives "hal:abc".
        /// </summary>
        protected static string PortContext(string sessionId, string port)
        {
            return $"hal:{port}{sessionId}";
        }

        protected static string SessionContext(string sessionId)
        {
            return $"hal:{sessionId}";
        }

        /// <summary>
        /// Called from catch blocks after the task has finished, so the logged Status and flags are
        /// final. A null task is only logged.
        /// </summary>
        protected void HandleException(ILoggable logger, Task task, string methodName)
        {
            if (task == null)
            {
                logger.Log().Error("HandleException: task is null");
                return;
            }

            // Set to 'unknown' if methodName is empty or null
            var methodNameString = string.IsNullOrEmpty(methodName) ? "unknown" : methodName;
            var message = FormattableString.Invariant(
                $"{nameof(this.HandleException)}: HAL call:{methodNameString}, task.Status:{task.Status}, task.IsCanceled:{task.IsCanceled}, task.IsCompleted:{task.IsCompleted}, task.IsFaulted:{task.IsFaulted}");
            this.LogException(logger, message, task);

            // Check whether we should inform the application (i.e. crash in some way)
            if (this.ShouldInformApplication(task))
            {
                Utils.HalCrashed = true;
                // The throw happens inside work queued on Constants.ErrorContext, not on the
                // caller's thread. task.Exception is non-null here, because the base
                // ShouldInformApplication passes only faulted tasks.
                this.ActionQueue.QueueAction(Constants.ErrorContext, () =>
                {
                    throw new AggregateException("HAL void method thrown", task.Exception);
                }, nameof(this.HandleException));
            }
        }

        /// <summary>
        /// Same handling as the non-generic overload; only the message of the thrown
        /// AggregateException differs.
        /// </summary>
        protected void HandleException<TResult>(ILoggable logger, Task<TResult> task, string methodName)
        {
            if (task == null)
            {
                logger.Log().Error("HandleException: task is null");
                return;
            }

            // Set to 'unknown' if methodName is empty or null
            var methodNameString = string.IsNullOrEmpty(methodName) ? "unknown" : methodName;
            var message = FormattableString.Invariant(
                $"{nameof(this.HandleException)}: HAL call:{methodNameString}, task.Status:{task.Status}, task.IsCanceled:{task.IsCanceled}, task.IsCompleted:{task.IsCompleted}, task.IsFaulted:{task.IsFaulted}");
            this.LogException(logger, message, task);

            // Check whether we should inform the application (i.e. crash in some way)
            if (this.ShouldInformApplication(task))
            {
                Utils.HalCrashed = true;
                this.ActionQueue.QueueAction(Constants.ErrorContext, () =>
                {
                    throw new AggregateException("HAL method thrown", task.Exception);
                }, nameof(this.HandleException));
            }
        }

        /// <summary>
        /// Only a task in the Canceled state counts as expected and is logged at Debug; faults and
        /// any other state are logged at Error.
        /// </summary>
        private void LogException(ILoggable logger, string message, Task task)
        {
            if (task.Status == TaskStatus.Canceled &&
                task.IsCanceled &&
                task.IsCompleted &&
                !task.IsFaulted)
            {
                logger.Log().Debug(message);
            }
            else
            {
                logger.Log().Error(message);
            }
        }

        /// <summary>
        /// Any exception results in default(TResult), e.g. null for a reference type or false for
        /// bool. A cancellation is rethrown only when requestTaskCancellationPropagation is set.
        /// </summary>
        protected async Task<TResult> WaitTask<TResult>(ILoggable logger, Task<TResult> task, string methodName,
            bool requestTaskCancellationPropagation = false)
        {
            TResult result = default;
            try
            {
                result = await task;
            }
            // Task cancel is expected
            catch (OperationCanceledException)
            {
                this.HandleException(logger, task, methodName);
                if (requestTaskCancellationPropagation)
                {
                    throw;
                }
            }
            // No silent failures please, since this is callstack debugging
            catch
            {
                this.HandleException(logger, task, methodName);
            }
            return result;
        }

        /// <summary>
        /// Unlike the generic overload, a cancellation always propagates here, while a fault is
        /// swallowed, so the returned task completes normally after a HAL fault.
        /// </summary>
        protected async Task WaitTask(ILoggable logger, Task task, string methodName)
        {
            try
            {
                await task;
            }
            // Task cancel is expected
            catch (OperationCanceledException)
            {
                this.HandleException(logger, task, methodName);
                throw;
            }
            // No silent failures please, since this is callstack debugging
            catch (Exception)
            {
                this.HandleException(logger, task, methodName);
            }
        }

        /// <summary>
        /// timeout is in milliseconds, and -1 waits forever. Wait returns false on timeout without
        /// throwing, and throws AggregateException on fault or cancellation, which is then logged.
        /// The same task is returned either way, so callers still observe its final outcome.
        /// </summary>
        protected Task BlockingWaitTask(ILoggable logger, Task task, string methodName, int timeout = -1)
        {
            try
            {
                task.Wait(timeout);
            }
            // No silent failures please, since this is callstack debugging
            catch
            {
                this.HandleException(logger, task, methodName);
            }

            return task;
        }

        /// <summary>
        /// Check if application should be informed that a HAL task has failed, in order to crash.
        /// </summary>
        /// <param name="task">The failed task from HAL.</param>
        /// <returns><c>true</c> if app should crash, otherwise <c>false</c>.</returns>
        protected virtual bool ShouldInformApplication(Task task)
        {
            // A task cannot be both faulted and canceled, so this is true exactly for faulted
            // tasks.
            return task.IsFaulted && !task.IsCanceled;
        }
    }
}
