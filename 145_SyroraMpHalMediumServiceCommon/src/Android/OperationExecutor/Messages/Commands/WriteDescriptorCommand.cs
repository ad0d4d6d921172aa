/*
 * Writes bytes to one GATT descriptor over the open connection and completes with true on a
 * DescriptorWriteResponse. EnsureCorrectDeviceAndFailOnConnectionLost handles wrong-device and
 * lost-connection cases first, and FailFromResponse handles error responses.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands
{
    internal class WriteDescriptorCommand : BluetoothCommand<bool>
    {
        public IBluetoothGattDescriptor Descriptor { get; }

        /// <summary>
        /// Stored as the caller's array and passed unchanged to Connection.WriteDescriptor.
        /// </summary>
        public byte[] Data { get; }

        public override bool RequiresConnection => true;

        public WriteDescriptorCommand(IBleDevice device, IBluetoothGattDescriptor descriptor, byte[] data)
            : base(device, new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously))
        {
            Descriptor = descriptor;
            Data = data;
        }

        public override ExecutionStatus Execute() =>
            ExecuteAndWaitResponse(() => Connection.WriteDescriptor(Descriptor, Data));

        /// <summary>
        /// Beyond the split between success and failure the response content is ignored, so a
        /// matching successful response sets the result to true.
        /// </summary>
        public override ResponseProcessingStatus OnResponse(IBluetoothResponse response) =>
            EnsureCorrectDeviceAndFailOnConnectionLost(response)
            .OnConnectionResponse<DescriptorWriteResponse>(response, _ => SetResult(true), FailFromResponse).Status;

        public override string ToString() => FormattableString.Invariant($"Write descriptor command.");
    }
}
