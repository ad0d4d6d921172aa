/*
 * Issues a GATT connect for one device and completes with true once a Connected state change
 * arrives, or fails when a Disconnected one arrives. Execute records the start time before calling
 * Device.Connect. OnResponse compares that time with the moment of the disconnect to choose
 * between a timeout and a GATT error.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.Exceptions;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;
using Syrora.MpHal.MediumService.Common.Android.Utils;
namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands
{
    internal class ConnectCommand : BluetoothCommand<bool>
    {
        public bool AutoConnect { get; }

        /// <summary>
        /// Stays MinValue until Execute runs, so a disconnect processed before that counts as far
        /// past five seconds and is reported as Timeout.
        /// </summary>
        private DateTime executeStartTime = DateTime.MinValue;

        public ConnectCommand(IBleDevice device, bool autoConnect)
            : base(device, new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously))
        {
            AutoConnect = autoConnect;
        }

        public ConnectCommand(IBleDevice device, bool autoConnect, TimeSpan timeout)  
            : base(device, new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously), timeout)
        {
            AutoConnect = autoConnect;
        }

        /// <summary>
        /// False because this command runs without an existing connection.
        /// </summary>
        public override bool RequiresConnection => false;

        public override ExecutionStatus Execute()
        {
            return ExecuteAndWaitResponse(() =>
            {
                executeStartTime = DateTime.Now;
                // An OperationExecutionException from Connect is turned into a false return
                // instead of leaving Execute; other exception types are not caught here.
                try
                {
                    Device.Connect(AutoConnect);
                }
                catch (OperationExecutionException)
                {
                    return false;
                }

                return true;
            });
        }

        public override ResponseProcessingStatus OnResponse(IBluetoothResponse response) => EnsureBluetoothAndCorrectDevice(response)
            .On<ConnectionStateChangeResponse>(response, resp =>
            {
                // A disconnect arriving more than five seconds after the connection attempt started is reported as a timeout.
                if (resp.ProfileState == BluetoothProfileState.Disconnected
                    && DateTime.Now - executeStartTime > TimeSpan.FromSeconds(5))
                {
                    this.Fail(FailureReason.Timeout, resp.GattStatus);
                    return ResponseProcessingStatus.MatchedCommand;
                }

                // Example: a disconnect 3 seconds after the start fails with GattError, and one at
                // 7 seconds fails with Timeout; both carry the response's GattStatus.
                if (resp.ProfileState == BluetoothProfileState.Disconnected)
                {
                    this.Fail(FailureReason.GattError, resp.GattStatus);
                    return ResponseProcessingStatus.MatchedCommand;
                }

                if (resp.ProfileState == BluetoothProfileState.Connected)
                {
                    this.SetResult(true);
                    return ResponseProcessingStatus.MatchedCommand;
                }

                // Any other profile state is not matched and the command keeps waiting.
                return ResponseProcessingStatus.NoMatch;
            }).Status;

        public override string ToString() => FormattableString.Invariant($"Connect command.");

        /// <summary>
        /// Failures surface as ConnectException carrying the reason and GATT status.
        /// </summary>
        protected override OperationExecutionException CreateException(FailureReason reason, BluetoothGattStatus status)
            => new ConnectException(reason, status);
    }
}
