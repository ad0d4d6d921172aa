/*
 * Generic base for commands whose outcome is reported through a TaskCompletionSource and exposed
 * as ResultTask. Subclasses start the platform call through ExecuteImmediate or
 * ExecuteAndWaitResponse. They build their OnResponse logic from StatusWrapper pipes that begin at
 * StartResponsePipe or at the ready-made Bluetooth and device checks. The success and failure
 * paths share the same result source, and because SetResult and Fail use TrySet calls, the first
 * outcome wins and later ones are dropped. For example, a timeout that arrives after a response is
 * ignored.
 */
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.Exceptions;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands
{
    /// <summary>
    /// One Bluetooth command. A command can be either synchronous (no need to wait response) or asynchronous (need to wait first response).
    /// </summary>
    internal abstract class BluetoothCommand<T> : BluetoothCommand
    {
        private readonly TaskCompletionSource<T> resultSource;

        protected BluetoothCommand(IBleDevice device, TaskCompletionSource<T> resultSource) : base(device)
        {
            this.resultSource = resultSource;
        }

        protected BluetoothCommand(IBleDevice device, TaskCompletionSource<T> resultSource, TimeSpan timeout) 
            : base(device, timeout)
        {
            this.resultSource = resultSource;
        }

        public Task<T> ResultTask => resultSource.Task;

        public override void Fail(FailureReason reason, BluetoothGattStatus status)
        {
            // TrySetException returns false instead of throwing when the task is already finished,
            // so calling Fail after a result was set has no effect.
            resultSource.TrySetException(CreateException(reason, status));
        }

        /// <summary>
        /// Subclasses can override this to turn a reason and GATT status into a more specific
        /// exception type.
        /// </summary>
        protected virtual OperationExecutionException CreateException(FailureReason reason, BluetoothGattStatus status)
        {
            return new OperationExecutionException(reason, status);
        }

        protected void SetResult(T result)
        {
            resultSource.TrySetResult(result);
        }

        /// <summary>
        /// A BluetoothStateChanged that reports Bluetooth not ready fails the command with
        /// BluetoothTurnedOff and marks it matched. Otherwise the chain stays open only for
        /// connection responses whose connection device equals this command's Device.
        /// </summary>
        protected StatusWrapper EnsureBluetoothAndCorrectDevice(IBluetoothResponse response)
        {
            return StartResponsePipe()
                .FailOnBluetoothOff(response, reason => Fail(reason, BluetoothGattStatus.None))
                .EnsureCorrectConnectedDevice(response, Device);
        }

        protected StatusWrapper EnsureCorrectDeviceAndFailOnConnectionLost(IBluetoothResponse response)
        {
            // A disconnect fails the command with NoConnection and the response's own GATT status.
            // Other profile states leave NoMatch so later steps in the pipe can still inspect the
            // response.
            return EnsureBluetoothAndCorrectDevice(response).On(response, (ConnectionStateChangeResponse r) =>
            {
                if (r.ProfileState == BluetoothProfileState.Disconnected)
                {
                    Fail(FailureReason.NoConnection, r.GattStatus);
                    return ResponseProcessingStatus.MatchedCommand;
                }

                return ResponseProcessingStatus.NoMatch;
            });
        }
        protected StatusWrapper On<U>(IBluetoothResponse response, Func<U, ResponseProcessingStatus> onMatch) where U : BluetoothResponse
        {
            // A fresh pipe starts at NoMatch with the chain open, so this single step decides the
            // outcome.
            var statusWrapper = new StatusWrapper(ResponseProcessingStatus.NoMatch, true);
            return statusWrapper.On(response, onMatch);
        }

        protected StatusWrapper Ensure(IBluetoothResponse response, Func<IBluetoothResponse, bool> predicate)
        {
            // The predicate only opens or closes the chain for later steps; the status stays
            // NoMatch.
            var statusWrapper = new StatusWrapper(ResponseProcessingStatus.NoMatch, true);
            return statusWrapper.Ensure(response, predicate);
        }

        protected StatusWrapper StartResponsePipe()
        {
            return new StatusWrapper(ResponseProcessingStatus.NoMatch, true);
        }

        protected void FailFromResponse(BluetoothConnectionResponse response)
        {
            Fail(FailureReason.GattError, response.GattStatus);
        }

        protected ExecutionStatus ExecuteAndWaitResponse(Func<bool> executeCommand)
        {
            // WaitResponse tells the executor to keep this command as executing until OnResponse
            // matches or its timeout fires.
            return Execute(executeCommand, ExecutionStatus.WaitResponse);
        }

        protected ExecutionStatus ExecuteImmediate(Func<bool> executeCommand)
        {
            return Execute(executeCommand, ExecutionStatus.Completed);
        }

        /// <summary>
        /// If executeCommand returns false, the command fails with StartFailed and Completed is
        /// returned so the executor does not wait. If it throws, the command is failed before the
        /// rethrow, so ResultTask faults as well as the caller seeing the exception.
        /// </summary>
        private ExecutionStatus Execute(Func<bool> executeCommand, ExecutionStatus successStatus)
        {
            try
            {
                var executed = executeCommand();

                if (executed)
                {
                    // Only immediate commands finish here, with default(T). Waiting commands set
                    // their result later through SetResult. This uses SetResult directly, so the
                    // source must still be pending at this point.
                    if(successStatus == ExecutionStatus.Completed)
                        resultSource.SetResult(default(T));
                    
                    return successStatus;
                }

                Fail(FailureReason.StartFailed, BluetoothGattStatus.None);
                return ExecutionStatus.Completed;
            }
            catch
            {
                Fail(FailureReason.StartFailed, BluetoothGattStatus.None);
                throw;
            }
        }
    }
}
