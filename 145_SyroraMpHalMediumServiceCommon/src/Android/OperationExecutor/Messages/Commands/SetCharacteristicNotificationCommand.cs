/*
 * Turns notifications for one characteristic on or off through the connection and completes
 * immediately with the boolean returned by Connection.SetCharacteristicNotification.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands
{
    internal class SetCharacteristicNotificationCommand : BluetoothCommand<bool>
    {
        public IGattCharacteristic Characteristic { get; }
        /// <summary>
        /// True enables and false disables; passed unchanged to the connection and shown by
        /// ToString.
        /// </summary>
        public bool Enable { get; }

        public override bool RequiresConnection => true;

        public SetCharacteristicNotificationCommand(IBleDevice device, IGattCharacteristic characteristic, bool enable)
            : base(device, new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously))
        {
            Enable = enable;
            Characteristic = characteristic;
        }

        /// <summary>
        /// No response is awaited; the connection call's return value becomes the result directly.
        /// </summary>
        public override ExecutionStatus Execute() =>
            ExecuteImmediate(() => Connection.SetCharacteristicNotification(Characteristic, Enable));

        /// <summary>
        /// Every response is reported as matched, without inspecting it.
        /// </summary>
        public override ResponseProcessingStatus OnResponse(IBluetoothResponse response) =>
            ResponseProcessingStatus.MatchedCommand;

        public override string ToString() =>
            FormattableString.Invariant($"SetCharacteristicNotificationCommand characteristic command. Uuid: {Characteristic.Uuid}, enable = {Enable}.");
    }
}
