/*
 * Asks the connection to use a given connection priority and completes immediately with the
 * boolean returned by Connection.RequestConnectionPriority, without awaiting a callback. Like
 * other commands, BluetoothStateTracker fails it while the adapter is not ready.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands
{
    internal class RequestConnectionPriorityCommand : BluetoothCommand<bool>
    {
        /// <summary>
        /// Passed unchanged to Connection.RequestConnectionPriority and shown by ToString.
        /// </summary>
        public BluetoothGattConnectionPriority ConnectionPriority { get; }

        public override bool RequiresConnection => true;

        public RequestConnectionPriorityCommand(IBleDevice device, BluetoothGattConnectionPriority connectionPriority)
            : base(device, new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously))
        {
            ConnectionPriority = connectionPriority;
        }

        public override ExecutionStatus Execute() =>
            ExecuteImmediate(() => Connection.RequestConnectionPriority(ConnectionPriority));

        /// <summary>
        /// Returns MatchedCommand for every response without inspecting it.
        /// </summary>
        public override ResponseProcessingStatus OnResponse(IBluetoothResponse response) =>
            ResponseProcessingStatus.MatchedCommand;

        public override string ToString() =>
            FormattableString.Invariant($"RequestConnectionPriorityCommand characteristic command. Priority: {ConnectionPriority}.");
    }
}
