/*
 * Does no Bluetooth work and completes immediately with true; BluetoothStateTracker still lets it
 * through when the adapter is not ready.
 */
using System.Threading.Tasks;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.Detection;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands
{
    internal class DisposeCommand : BluetoothCommand<bool>
    {
        /// <summary>
        /// Built on a new MediumDevice, so it needs no target device.
        /// </summary>
        public DisposeCommand()
            : base(new MediumDevice(), new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously))
        {
        }

        public override bool RequiresConnection => false;

        public override ExecutionStatus Execute() =>
            ExecuteImmediate(() => true);

        /// <summary>
        /// Never claims a response.
        /// </summary>
        public override ResponseProcessingStatus OnResponse(IBluetoothResponse response) =>
            ResponseProcessingStatus.NoMatch;
    }
}
