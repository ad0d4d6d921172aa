/*
 * Runs bond requests for BLE devices through an action block and spaces them out by a guard time.
 * EnqueueCreateBond wraps the device and a caller-supplied task into a work item and posts it. The
 * block's handler waits out whatever is left of the guard time since the previous bond finished,
 * calls CreateBond, then blocks until the caller's task completes or a timeout passes. Dispose
 * signals the block to complete and waits on its completion.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android.ActionBlockAdapter;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor
{
    /// <summary>
    /// Takes create bond commands and executes them sequentially.
    /// This is required to guard bonding requests.
    /// Bonding while performing other actions has caused a couple of crashes in the past.
    /// </summary>
    internal sealed class CreateBondCommandSerialExecutor : ICreateBondCommandSerialExecutor
    {
        /// <summary>
        /// Upper bound on how long one bond item waits for its result task, so a task that never
        /// completes releases the handler after 5 seconds.
        /// </summary>
        private static readonly TimeSpan DeadlockProtectionTimeout = TimeSpan.FromSeconds(5.0);
        /// <summary>
        /// Minimum gap between the end of one bond item and the start of the next.
        /// </summary>
        private static readonly TimeSpan BondingGuardTime = TimeSpan.FromSeconds(1.0);

        private readonly IActionBlock<CreateBondActionData> bondingSerialExecutionBlock;

        private readonly ILogger logger;
        private readonly ILoggerProvider loggerProvider;

        /// <summary>
        /// Written only by the handler after each item. MinValue makes the first item see a huge
        /// elapsed time and skip the wait.
        /// </summary>
        private DateTime bondingCompletionTimeStamp = DateTime.MinValue;

        public CreateBondCommandSerialExecutor(
            ILoggerProvider loggerProvider,
            IActionBlockFactory actionBlockFactory)
        {
            this.logger = loggerProvider?.GetLogger(this.GetType().ToString());
            this.loggerProvider = loggerProvider;
            this.bondingSerialExecutionBlock = actionBlockFactory
                .Create<CreateBondActionData>(this.HandleCreateBondAction);
        }

        /// <summary>
        /// Returns the result of Post. False means the item was not accepted, so no bond is
        /// attempted for it and an error is logged. The caller's task is only waited on here, never
        /// completed.
        /// </summary>
        public bool EnqueueCreateBond(IBleDevice device, Task resultTask)
        {
            var actionData = new CreateBondActionData(this.loggerProvider, device, resultTask);
            var res = this.bondingSerialExecutionBlock.Post(actionData);
            if (res)
            {
                this.logger?.Debug(() => "[CreateBondCommandSerialExecutor] EnqueueCreateBond " + device?.Address + " success.");
            }
            else
            {
                this.logger?.Error("[CreateBondCommandSerialExecutor] EnqueueCreateBond " + device?.Address + " failed.");
            }

            return res;
        }

        private void HandleCreateBondAction(CreateBondActionData createBondActionData)
        {
            this.logger?.Debug(() => "[CreateBondCommandSerialExecutor] HandleCreateBondAction in " + createBondActionData?.DeviceAddress);
            var timeSinceLastBonding = DateTime.Now - this.bondingCompletionTimeStamp;
            this.logger?.Debug(() => $"[CreateBondCommandSerialExecutor] HandleCreateBondAction: Time since last bonding: {timeSinceLastBonding.TotalMilliseconds} ms");
            if (timeSinceLastBonding < BondingGuardTime)
            {
                // Remaining guard time: a previous bond that ended 300 ms ago gives 1000 - 300 =
                // 700 ms of sleep. The sleep blocks the handler's thread, delaying every item
                // queued behind it.
                int sleepTime = (int)(BondingGuardTime.TotalMilliseconds - timeSinceLastBonding.TotalMilliseconds);
                this.logger?.Debug(() => $"[CreateBondCommandSerialExecutor] HandleCreateBondAction: Waiting {sleepTime} ms before starting next bonding to avoid stressing the phone");
                Thread.Sleep(sleepTime);
            }

            // Exceptions from CreateBond or the wait are logged inside and not rethrown, so a
            // failing item does not stop the handler.
            createBondActionData.CreateBondAndWaitForTaskCompletion(DeadlockProtectionTimeout);

            // Stamped after the wait, so the guard time counts from when the previous item
            // finished, including up to 5 seconds of waiting.
            this.bondingCompletionTimeStamp = DateTime.Now;
            this.logger?.Debug(() => "[CreateBondCommandSerialExecutor] HandleCreateBondAction out " + createBondActionData?.DeviceAddress);
        }

        private class CreateBondActionData
        {
            private readonly ILogger logger;
            private readonly IBleDevice device;
            private readonly Task resultTask;

            public CreateBondActionData(ILoggerProvider loggerProvider, IBleDevice device, Task resultTask)
            {
                this.device = device;
                this.resultTask = resultTask;
                this.logger = loggerProvider?.GetLogger(GetType().ToString());
            }

            internal void CreateBondAndWaitForTaskCompletion(TimeSpan waitTimeout)
            {
                try
                {
                    try
                    {
                        this.device.CreateBond();
                        // Wait returns false on timeout, and the result is ignored, so a timed-out
                        // item ends the same way as a completed one.
                        this.resultTask.Wait(waitTimeout);
                    }
                    catch (AggregateException ae)
                    {
                        // merge AggregateExceptions caused by using .Wait()
                        throw ae.Flatten();
                    }
                }
                catch (Exception e)
                {
                    this.logger?.Warn("[CreateBondActionData] Exception occurred while waiting for task completion.", e);
                }
            }

            /// <summary>
            /// Null-conditional, so the debug log lines still work when the item holds a null
            /// device.
            /// </summary>
            internal string DeviceAddress => this.device?.Address;
        }

        public void Dispose()
        {
            this.logger?.Debug("[CreateBondCommandSerialExecutor] Dispose in");

            this.Dispose(true);

            this.logger?.Debug("[CreateBondCommandSerialExecutor] Dispose out");
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Complete is signalled before waiting on Completion. An AggregateException from
                // the wait is flattened and rethrown to the caller of Dispose.
                this.bondingSerialExecutionBlock.Complete();
                try
                {
                    this.bondingSerialExecutionBlock.Completion.Wait();
                }
                catch (AggregateException ae)
                {
                    // merge AggregateExceptions caused by using .Wait()
                    throw ae.Flatten();
                }
            }
        }
    }
}
