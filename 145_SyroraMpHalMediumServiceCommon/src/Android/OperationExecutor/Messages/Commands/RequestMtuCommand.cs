/*
 * Negotiates the MTU on an open connection and completes with the value reported by
 * MtuChangedResponse. It allows 30 seconds through the base class timeout, and failures surface as
 * RequestMtuException.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.Exceptions;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands
{
    internal class RequestMtuCommand : BluetoothCommand<int>
    {
        /// <summary>
        /// Only sent in the request and shown by ToString; the result never comes from it.
        /// </summary>
        public int RequestedMtu { get; }

        public override bool RequiresConnection => true;

        public RequestMtuCommand(IBleDevice device, int requestedMtu)
            : base(device, new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously), TimeSpan.FromSeconds(30))
        {
            RequestedMtu = requestedMtu;
        }

        public override ExecutionStatus Execute() =>
            ExecuteAndWaitResponse(() => Connection.RequestMtuAsync(RequestedMtu));

        /// <summary>
        /// The result is r.Mtu from the response, which can differ from RequestedMtu, so callers
        /// should size payloads with the returned value.
        /// </summary>
        public override ResponseProcessingStatus OnResponse(IBluetoothResponse response) =>
            EnsureCorrectDeviceAndFailOnConnectionLost(response)
            .OnConnectionResponse<MtuChangedResponse>(response, r => { SetResult(r.Mtu); }, FailFromResponse).Status;

        public override string ToString() =>
            FormattableString.Invariant($"RequestMtuCommand characteristic command. Priority: {RequestedMtu}.");

        protected override OperationExecutionException CreateException(FailureReason reason, BluetoothGattStatus status) => new RequestMtuException(reason, status);
    }
}
