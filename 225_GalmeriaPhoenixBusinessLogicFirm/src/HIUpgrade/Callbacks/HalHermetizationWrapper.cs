/*
 * Turns the asynchronous calls of a device update manager into awaitable operations that each
 * return a single success or failure. Each operation stores a pending status source and error
 * source in fields. The HAL callbacks that this same object receives (UpdateStatusChanged,
 * UpdateError) complete those sources, and Execute or ExecuteReadAsync awaits them and clears them
 * again. Status and progress callbacks go straight to the outer callbacks. Error callbacks are
 * queued and only passed up when Close runs. Callers must await each operation before starting the
 * next one, and must not call Close while one is pending.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.CoreDump;
using Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface;
using Galmeria.Phoenix.BusinessLogic.DeviceUpdate;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.Callbacks
{
    public sealed partial class HalHermetizationWrapper : IDeviceUpdateCallbacks, IHalHermetizationWrapper
    {
        private readonly IDeviceUpdateCallbacks callbacks;
        private readonly IDeviceUpdateManager halManager;
        private readonly ICoreDumpLoggingReader coreDumpLoggingReader;
        private readonly ILogging log;
        /// <summary>
        /// Non-null while an Execute call is waiting for an awaited status; a non-null value is how
        /// the class detects an operation that is still pending.
        /// </summary>
        private TaskCompletionSource<DeviceUpdateStatus> statusSource;
        /// <summary>
        /// Non-null while Execute or ExecuteReadAsync is running; UpdateError completes it with the
        /// info message.
        /// </summary>
        private TaskCompletionSource<string> errorSource;
        /// <summary>
        /// Holds the outer UpdateError calls so they are raised only when Close runs, after every
        /// operation has finished.
        /// </summary>
        private readonly ConcurrentQueue<Action> errorQueue;
        private bool isDisposed;
        private readonly DeviceUpdateStatus[] statusesToAwait;
        private readonly string myMediumSessionId;
        private readonly string myPort;
        private readonly string serialNumber;
        private readonly Guid token;

        public void UpdateError(string mediumSessionId, string port, string errorId, string infoMessage)
        {
            LogEntry($"Received ({mediumSessionId}, {port}, {errorId}, {infoMessage})");
            AssertMediumSessionIdAndPort(mediumSessionId, port);

            // Enqueue callback, since we want to raise errors last.
            errorQueue.Enqueue(() =>
            {
                LogEntry($"Passing {nameof(UpdateError)} up");
                callbacks?.UpdateError(mediumSessionId, port, errorId, infoMessage);
            });

            LogEntry($"Trying to set error source result to {infoMessage}");
            var pendingErrorSource = errorSource;
            if (pendingErrorSource == null)
            {
                throw new InvalidOperationException("Contract Failed: OnError received when no pending operation.");
            }
            // SetResult throws if this source was already completed, so a second error within one
            // operation surfaces as an exception to the HAL caller.
            pendingErrorSource.SetResult(infoMessage);

            LogEntry("Completed");
        }

        public void UpdateStatusChanged(string mediumSessionId, string port, DeviceUpdateStatus status)
        {
            LogEntry($"Received ({mediumSessionId}, {port}, {status})");
            AssertMediumSessionIdAndPort(mediumSessionId, port);

            LogEntry($"Passing {nameof(UpdateStatusChanged)} up");
            // Unlike errors, status changes reach the outer callbacks at once, before the pending
            // operation is resumed.
            callbacks?.UpdateStatusChanged(mediumSessionId, port, status);

            // Only statuses in statusesToAwait resume the waiting operation; any other status is
            // just forwarded. During ExecuteReadAsync statusSource stays null, so an awaited
            // status arriving then throws.
            if (statusesToAwait.Contains(status))
            {
                LogEntry($"Trying to set status source result to {status}");
                var pendingStatusSource = statusSource;
                if (pendingStatusSource == null)
                {
                    throw new InvalidOperationException("Contract Failed: UpdateStatusChanged received when no pending operation.");
                }
                pendingStatusSource.SetResult(status);
            }

            LogEntry("Completed");
        }

        public void UpdateProgressChanged(string mediumSessionId, string port, UpdateProgress progress)
        {
            LogEntry($"Received ({mediumSessionId}, {port}, {progress})");
            AssertMediumSessionIdAndPort(mediumSessionId, port);

            LogEntry($"Passing {nameof(UpdateProgressChanged)} up");
            callbacks?.UpdateProgressChanged(mediumSessionId, port, progress);

            LogEntry("Completed");
        }

        /// <summary>
        /// Returns true on BeginSucceeded and false on Failed. Any other awaited status
        /// throws.
        /// </summary>
        public async Task<bool> BeginSession()
        {
            LogEntry("Called");
            // Passes this wrapper as the callback target, so the HAL's status and error callbacks
            // for this session come back through the methods above.
            return await Execute(() => halManager.BeginUpdateSessionAsync(myMediumSessionId, myPort, token, serialNumber, this), DeviceUpdateStatus.BeginSucceeded);
        }

        public async Task<bool> ApplyUpdate(CombinedUpdatePackage updatePackage)
        {
            LogEntry("Called");
            return await Execute(() => halManager.ApplyUpdateAsync(myMediumSessionId, myPort, token, updatePackage), DeviceUpdateStatus.ApplyUpdateSucceeded);
        }

        public async Task<bool> EndSession(bool keepSopiSession)
        {
            LogEntry($"Called with {nameof(keepSopiSession)} = {keepSopiSession}");
            return await Execute(() => halManager.EndUpdateSessionAsync(myMediumSessionId, myPort, token, keepSopiSession), DeviceUpdateStatus.EndSucceeded);
        }

        public async Task<CoreDumpReadingStatus> UpdateCoreDumpStatusAsync(
                          CoreDumpReadingStatus previousCoreDumpFlowStatus,
                          string mediumConnectionSessionId,
                          string port,
                          bool mediumSupportsCoreDumpQuerying,
                          bool coreDumpReadingEnabledInPreferences,
                          Version releasePackage,
                          string productModel,
                          string instrumentSerialNumber)
        {
            LogEntry("Called");
            // When the reader call is canceled, ExecuteReadAsync returns null, and the null is
            // replaced by a failed status carrying a fixed message.
            var result = await ExecuteReadAsync(
                async () => await coreDumpLoggingReader.UpdateCoreDumpStatusAsync(
                    previousCoreDumpFlowStatus,
                    mediumConnectionSessionId,
                    port,
                    mediumSupportsCoreDumpQuerying,
                    coreDumpReadingEnabledInPreferences,
                    releasePackage,
                    productModel,
                    instrumentSerialNumber)
                .ConfigureAwait(false)) ?? new(CoreDumpStatus.UpdateCoreDumpOrLogStatusFailed, "Error encountered when reading out core dumps.");

            LogEntry($"Completed with status {result.Status}");
            return result;
        }

        public async Task<(CoreDumpData coreDumpData, CoreDumpReadingStatus status)> ReadCoreDumpsAsync(
                  CoreDumpReadingStatus previousCoreDumpFlowStatus,
                  string mediumSessionId,
                  string port)
        {
            LogEntry("Called");
            var coreDumpResult = await ExecuteReadAsync(async () => await coreDumpLoggingReader.ReadAllCoreDumpsAsync(mediumSessionId, port).ConfigureAwait(false));
            CoreDumpReadingStatus statusResult;
            // A null result means the read was canceled and the error callback was awaited; the
            // failure is reported as a status rather than as an exception.
            if (coreDumpResult == null)
            {
                LogEntry($"ExecuteReadAsync returned no data");
                statusResult = new(CoreDumpStatus.UpdateCoreDumpOrLogStatusFailed, "Error encountered when reading out core dumps.");
            }
            else
            {
                LogEntry($"{nameof(ExecuteReadAsync)} returned {coreDumpResult}");
                // On success the instrument info from the previous flow status is carried over
                // into the new status.
                statusResult = new(CoreDumpStatus.ReadingCoreDumpsSucceeded, previousCoreDumpFlowStatus.CoreDumpInstrumentInfo);
            }

            LogEntry("Completed");
            return (coreDumpResult, statusResult);
        }

        public void Close()
        {
            // Either source being non-null means an Execute or ExecuteReadAsync has not finished.
            // Closing at that point would flush errors that belong to a running operation.
            if (statusSource != null || errorSource != null)
            {
                throw new InvalidOperationException("Contract violation: Operation not awaited before disposing the wrapper");
            }
            // Queued errors are raised here, in the order they arrived, before the wrapper is
            // marked disposed.
            RaiseAllEnqueuedError();
            isDisposed = true;

            LogEntry("Completed");
        }

        /// <summary>
        /// Starts a hardware operation and waits for its terminal status. On Failed it
        /// also waits for both the operation's cancellation and the error callback, so the return
        /// does not happen before those callbacks arrive. Throws on a reentrant call or after
        /// Close.
        /// </summary>
        private async Task<bool> Execute(Func<Task> operation, DeviceUpdateStatus successStatus)
        {
            LogEntry($"Called with {nameof(successStatus)} = {successStatus}");
            if (isDisposed)
            {
                throw new InvalidOperationException("Contract violation: Executed after the wrapper is disposed");
            }
            if (statusSource != null)
            {
                throw new InvalidOperationException("Contract violation: Executed when pending operation.");
            }

            if (errorSource != null)
            {
                throw new InvalidOperationException("Contract violation: Executed when pending operation.");
            }

            // RunContinuationsAsynchronously keeps SetResult calls made from HAL callback threads
            // from running the awaiting code inline on that callback thread.
            TaskCompletionSource<DeviceUpdateStatus> newStatusSource = new(TaskCreationOptions.RunContinuationsAsynchronously);
            TaskCompletionSource<string> newErrorSource = new(TaskCreationOptions.RunContinuationsAsynchronously);
            // Completed only when the operation task ends canceled; on a Failed status it is
            // awaited together with the error source.
            TaskCompletionSource<object> cancelledSource = new(TaskCreationOptions.RunContinuationsAsynchronously);

            // The fields are published with CompareExchange from null, so an Execute running in
            // parallel that got past the null checks above fails here instead of replacing a
            // pending source.
            var originalStatusSource = Interlocked.CompareExchange(ref statusSource, newStatusSource, null);
            if (originalStatusSource is not null)
            {
                throw new InvalidOperationException("INTERNAL ERROR: Race condition.");
            }
            var originalErrorSource = Interlocked.CompareExchange(ref errorSource, newErrorSource, null);
            if (originalErrorSource is not null)
            {
                throw new InvalidOperationException("INTERNAL ERROR: Race condition.");
            }
            LogEntry("Initial sanity check passed");

            LogEntry("Starting operation");
            // Cancellation is observed here. A faulted operation task passes its exception to the
            // status source so the awaiting code does not wait forever.
            _ = operation().ContinueWith(t =>
            {
                LogEntry("Operation continuation started.");
                if (t.IsCanceled)
                {
                    LogEntry($"Operation canceled");
                    cancelledSource.SetResult(new object());
                }
                else if (t.IsFaulted)
                {
                    LogEntry($"Operation faulted");
                    // TrySetException is used because a status callback may already have completed
                    // the source; in that case the fault is ignored.
                    newStatusSource.TrySetException(t.Exception.InnerExceptions);
                }
            });

            DeviceUpdateStatus status;
            try
            {
                status = await statusSource.Task;
            }
            catch
            {
                // Clearing the fields when the status task faults lets a later Execute start
                // instead of failing the pending-operation checks.
                Interlocked.CompareExchange(ref statusSource, null, newStatusSource);
                Interlocked.CompareExchange(ref errorSource, null, newErrorSource);
                throw;
            }
            LogEntry($"Status received: {status}");
            bool result;

            if (status == successStatus)
            {
                LogEntry("Canceling cancellation source");
                cancelledSource.SetCanceled();
                LogEntry("Canceling error source");
                // The error source is canceled because no error callback is expected after
                // success, and the final check below then clears it.
                errorSource.SetCanceled();
                result = true;
                LogEntry("Task sources canceled");
            }
            else if (status == DeviceUpdateStatus.Failed)
            {
                LogEntry("Operation failed, awaiting cancellation and error callback");
                // For example, a Failed status followed by UpdateError and a canceled operation
                // task resumes here only after both have happened, so false is returned after
                // every related callback has arrived.
                await Task.WhenAll(cancelledSource.Task, errorSource.Task);
                result = false;
                LogEntry($"All callbacks received");
            }
            else
            {
                throw new InvalidOperationException($"Contract violation: Unexpected status received: {status}");
            }

            LogEntry("Final sanity check");
            // Clears each field only if it still holds the source this call created; any other
            // value means another call replaced it, which is treated as an internal error.
            if (Interlocked.CompareExchange(ref statusSource, null, newStatusSource) != newStatusSource)
            {
                throw new InvalidOperationException($"INTERNAL ERROR: Race condition.");
            }
            if (Interlocked.CompareExchange(ref errorSource, null, newErrorSource) != newErrorSource)
            {
                throw new InvalidOperationException($"INTERNAL ERROR: Race condition.");
            }

            LogEntry($"Completed with result {result}");
            return result;
        }

        /// <summary>
        /// A lighter variant of Execute for read calls whose result comes from the task itself.
        /// Only an error source is registered, so UpdateError callbacks during the read are
        /// accepted and complete it.
        /// </summary>
        private async Task<TResult> ExecuteReadAsync<TResult>(Func<Task<TResult>> func) where TResult : class
        {
            LogEntry("Called");
            if (statusSource != null)
            {
                throw new InvalidOperationException("Contract violation: Executed when pending operation.");
            }

            if (errorSource != null)
            {
                throw new InvalidOperationException("Contract violation: Executed when pending operation.");
            }

            TaskCompletionSource<string> newErrorSource = new(TaskCreationOptions.RunContinuationsAsynchronously);

            var originalErrorSource = Interlocked.CompareExchange(ref errorSource, newErrorSource, null);
            if (originalErrorSource is not null)
            {
                throw new InvalidOperationException("INTERNAL ERROR: Race condition.");
            }
            LogEntry("Initial sanity check passed");

            TResult result = null;
            try
            {
                LogEntry($"Executing operation");
                result = await func();
            }
            catch (TaskCanceledException)
            {
                LogEntry($"Operation canceled, awaiting error callback");
                await errorSource.Task;
            }

            LogEntry("Final sanity check");
            if (Interlocked.CompareExchange(ref errorSource, null, newErrorSource) != newErrorSource)
            {
                throw new InvalidOperationException($"INTERNAL ERROR: Race condition.");
            }

            LogEntry($"Completed with result {result}");
            return result;
        }

        private void RaiseAllEnqueuedError()
        {
            LogEntry($"Invoking enqueued '{errorQueue.Count()}' error action(s).");
            while (errorQueue.TryDequeue(out var action))
            {
                action();
            }
        }

        /// <summary>
        /// String == compares ordinally and case-sensitively; CallerMemberName puts the callback's
        /// name into the message.
        /// </summary>
        private void AssertMediumSessionIdAndPort(string receivedMediumSessionId, string receivedPortId, [CallerMemberName] string callerMemberName = null)
        {
            if (receivedMediumSessionId != myMediumSessionId || receivedPortId != myPort)
            {
                throw new InvalidOperationException("Contract violation: Received callback for " +
                                                    $"{callerMemberName} with mediumSessionId or port that don't match the call. " +
                                                    $"My mediumSessionId is {myMediumSessionId}, received mediumSessionId is {receivedMediumSessionId}. " +
                                                    $"My port is {myPort}, received port is {receivedPortId}.");
            }
        }

        /// <summary>
        /// Each log line is tagged with the calling member and the session, port and serial number,
        /// at Verbose level.
        /// </summary>
        private void LogEntry(string message, [CallerMemberName] string caller = "")
        {
            log.LogMessage($"{nameof(HalHermetizationWrapper)}.{caller} (session={myMediumSessionId}, port={myPort}, serial={serialNumber})", Level.Verbose, message);
        }
    }
}
