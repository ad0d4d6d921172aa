/*
 * Starts a BLE scan without targeting any device and completes immediately with true once the
 * scanner call returns. Execute first marks the scanning time on the scan window limitation and
 * then starts the scan. It passes along whether to resume the previous scan.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.Detection;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Responses;
using Syrora.MpHal.MediumService.Common.Android.Utils;

namespace Syrora.MpHal.MediumService.Common.Android.OperationExecutor.Messages.Commands
{
    internal class StartScanningCommand : BluetoothCommand<bool>
    {
        private readonly bool resumeFromPreviousScan;

        public StartScanningCommand(IBluetoothLeScanner scanner, IBluetoothAdapter adapter, IBle5In30ScanWindowLimitation scanWindowLimitation, bool resumeFromPreviousScan = false)
            : base(new MediumDevice(), new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously))
        {
            // Scanner and adapter are checked for null. scanWindowLimitation is stored unchecked,
            // so a null value fails only when Execute calls MarkScanningTime.
            Scanner = scanner ?? throw new ArgumentNullException(nameof(scanner));
            Adapter = adapter ?? throw new ArgumentNullException(nameof(adapter));
            this.resumeFromPreviousScan = resumeFromPreviousScan;
            ScanWindowLimitation = scanWindowLimitation;
        }

        public IBluetoothLeScanner Scanner { get; }

        public IBluetoothAdapter Adapter { get; }

        public IBle5In30ScanWindowLimitation ScanWindowLimitation { get; }

        public override bool RequiresConnection => false;

        public override ExecutionStatus Execute() =>
            ExecuteImmediate(() =>
            {
                // Marked before StartScan, so the time is recorded even if starting the scan then
                // throws.
                ScanWindowLimitation.MarkScanningTime();
                Scanner.StartScan(resumeFromPreviousScan);
                return true;
            });

        public override ResponseProcessingStatus OnResponse(IBluetoothResponse response) =>
            ResponseProcessingStatus.MatchedCommand;

        public override string ToString() => "Start scanning command.";
    }
}
