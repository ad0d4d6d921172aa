/*
 * Carries the scan failure reason with a detection failure; DetectFlow turns such an event into a
 * MediumException.
 */
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;

namespace Syrora.MpHal.MediumService.Common.Android.Detection
{
    public class DetectionFailedEventArgs : IDetectionFailedEventArgs
    {
        public BluetoothScanFailure ScanFailure { get; }

        public DetectionFailedEventArgs(BluetoothScanFailure scanFailure)
        {
            ScanFailure = scanFailure;
        }
    }
}
