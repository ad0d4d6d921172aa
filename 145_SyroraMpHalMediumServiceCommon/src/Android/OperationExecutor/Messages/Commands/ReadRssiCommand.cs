/*
 * Requests the signal strength of a connected device and completes with the integer Rssi from
 * ReadRssiResponse. Device and connection checks run first; a successful response goes to
 * SetResult and an error response goes to FailFromResponse.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands
{
    internal class ReadRssiCommand : BluetoothCommand<int>
    {
        /// <summary>
        /// Requires an open connection, since the read goes through Connection.
        /// </summary>
        public override bool RequiresConnection => true;

        public ReadRssiCommand(IBleDevice device)
            : base(device, new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously))
        {
        }

        public override ExecutionStatus Execute() =>
            ExecuteAndWaitResponse(() => Connection.ReadRssi());

        public override ResponseProcessingStatus OnResponse(IBluetoothResponse response) =>
            EnsureCorrectDeviceAndFailOnConnectionLost(response)
            .OnConnectionResponse<ReadRssiResponse>(response, r => { SetResult(r.Rssi); }, FailFromResponse).Status;

        public override string ToString() => FormattableString.Invariant($"Read rssi command.");
    }
}
