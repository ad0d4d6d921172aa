/*
 * Stops the current BLE scan and completes immediately with true. It is one of the two command
 * kinds BluetoothStateTracker still passes through while the adapter is not ready.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.Detection;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands
{
    internal class StopScanningCommand : BluetoothCommand<bool>
    {
        private readonly IBluetoothLeScanner scanner;

        /// <summary>
        /// Bound to a new MediumDevice, so it has no target device.
        /// </summary>
        public StopScanningCommand(IBluetoothLeScanner scanner)
            : base(new MediumDevice(), new TaskCompletionSource<bool>( TaskCreationOptions.RunContinuationsAsynchronously))
        {
            // A null scanner is rejected here, at construction, not when Execute runs.
            this.scanner = scanner ?? throw new ArgumentNullException(nameof(scanner));
        }

        public override bool RequiresConnection => false;

        public override ExecutionStatus Execute() =>
            ExecuteImmediate(() =>
            {
                scanner.StopScan();
                return true;
            });

        /// <summary>
        /// Every response counts as matched.
        /// </summary>
        public override ResponseProcessingStatus OnResponse(IBluetoothResponse response) =>
            ResponseProcessingStatus.MatchedCommand;

        public override string ToString() => "Stop scanning command.";
    }
}
