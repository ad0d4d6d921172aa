/*
 * Disconnects a connected device and completes with true when a Disconnected state change arrives.
 * The response handlers run in order after EnsureBluetoothAndCorrectDevice. An adapter that is no
 * longer ready fails the command with BluetoothTurnedOff, a Disconnected profile state finishes
 * it, and anything else is left unmatched.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.Exceptions;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;
using Syrora.MpHal.MediumService.Common.Android.Utils;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands
{
    internal class DisconnectCommand : BluetoothCommand<bool>
    {
        /// <summary>
        /// Passed unchanged to Connection.Disconnect; its effect is decided by the connection.
        /// </summary>
        private readonly bool forceExecute;

        public override bool RequiresConnection => true;

        public DisconnectCommand(IBleDevice device, bool forceExecute = false) 
            : base(device, new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously))
        {
            this.forceExecute = forceExecute;
        }

        public override ExecutionStatus Execute()
        {
            // Called directly, not through ExecuteAndWaitResponse, so an exception from Disconnect
            // leaves Execute uncaught and WaitResponse is not returned.
            Connection.Disconnect(forceExecute);
            return ExecutionStatus.WaitResponse;
        }

        public override ResponseProcessingStatus OnResponse(IBluetoothResponse response) =>
            EnsureBluetoothAndCorrectDevice(response)
                .On<BluetoothStateChanged>(response, r =>
                {
                    if (r.BluetoothState.IsBluetoothNotReady())
                    {
                        Fail(FailureReason.BluetoothTurnedOff, BluetoothGattStatus.None);

                        return ResponseProcessingStatus.MatchedCommand;
                    }

                    // A Bluetooth state change that still reports ready does not match, so the
                    // command keeps waiting.
                    return ResponseProcessingStatus.NoMatch;
                })
                .On<ConnectionStateChangeResponse>(response, r =>
                {
                    if (r.ProfileState == BluetoothProfileState.Disconnected)
                    {
                        SetResult(true);

                        return ResponseProcessingStatus.MatchedCommand;
                    }

                    return ResponseProcessingStatus.NoMatch;
                })
                .Status;

        /// <summary>
        /// Failures surface as DisconnectException.
        /// </summary>
        protected override OperationExecutionException CreateException(FailureReason reason, BluetoothGattStatus status) =>
            new DisconnectException(reason, status);

        public override string ToString() => FormattableString.Invariant($"Disconnect command.");   
    }
}
