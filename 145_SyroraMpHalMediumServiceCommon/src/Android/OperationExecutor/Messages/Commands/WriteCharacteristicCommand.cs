/*
 * Writes a byte array to one GATT characteristic over the open connection and completes with true
 * when a CharacteristicWriteResponse arrives. Error responses go to FailFromResponse after the
 * device and connection checks.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands
{
    internal class WriteCharacteristicCommand : BluetoothCommand<bool>
    {
        public IGattCharacteristic Characteristic { get; }

        /// <summary>
        /// Passed unchanged to Connection.WriteCharacteristic; the command keeps the caller's array
        /// reference.
        /// </summary>
        public byte[] Data { get; }

        public override bool RequiresConnection => true;

        public WriteCharacteristicCommand(IBleDevice device, IGattCharacteristic characteristic, byte[] data)
            : base(device, new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously))
        {
            Characteristic = characteristic;
            Data = data;
        }

        public override ExecutionStatus Execute() =>
            ExecuteAndWaitResponse(() => Connection.WriteCharacteristic(Characteristic, Data));

        /// <summary>
        /// The response content is ignored; a matching successful response alone sets the result to
        /// true.
        /// </summary>
        public override ResponseProcessingStatus OnResponse(IBluetoothResponse response) =>
            EnsureCorrectDeviceAndFailOnConnectionLost(response)
            .OnConnectionResponse<CharacteristicWriteResponse>(response, _ => SetResult(true), FailFromResponse).Status;

        public override string ToString() => FormattableString.Invariant($"Write characteristic command. Uuid: {Characteristic.Uuid}");
    }
}
