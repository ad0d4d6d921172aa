/*
 * Reads one GATT characteristic over the device's connection and completes with the bytes reported
 * by CharacteristicReadResponse. Wrong-device and lost-connection cases go through
 * EnsureCorrectDeviceAndFailOnConnectionLost before the read response is examined, and failed
 * reads go to FailFromResponse.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands
{
    internal class ReadCharacteristicCommand : BluetoothCommand<byte[]>
    {
        public IGattCharacteristic Characteristic { get; }

        public override bool RequiresConnection => true;

        public ReadCharacteristicCommand(IBleDevice device, IGattCharacteristic characteristic)
            : base(device, new TaskCompletionSource<byte[]>(TaskCreationOptions.RunContinuationsAsynchronously))
        {
            Characteristic = characteristic;
        }

        public override ExecutionStatus Execute() =>
            ExecuteAndWaitResponse(() => Connection.ReadCharacteristic(Characteristic));

        public override ResponseProcessingStatus OnResponse(IBluetoothResponse response) =>
            EnsureCorrectDeviceAndFailOnConnectionLost(response)
            .OnConnectionResponse<CharacteristicReadResponse>(response, r =>
            {
                // The read data is stored on Characteristic.Value before SetResult, so code
                // continuing from the result sees the characteristic already updated.
                Characteristic.Value = r.ReadData;
                SetResult(r.ReadData);
            }, FailFromResponse).Status;

        public override string ToString() => FormattableString.Invariant($"Read characteristic command. Uuid: {Characteristic.Uuid}");    
    }
}
