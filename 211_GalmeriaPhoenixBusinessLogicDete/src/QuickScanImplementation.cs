/*
 * Runs a blocking medium scan and acts as its own detection callback sink. GetAvailableMediums
 * resets the shared fields, starts a quick detection and waits on an AutoResetEvent that
 * DetectStatusChanged sets on Finished. Meanwhile MediumDetected converts each reported medium and
 * collects it. When upgrade checking is on and the quick scan reports an excluded medium, a
 * second, full scan limited to Bluetooth mediums runs and appends its results.
 */
namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    using Galmeria.Phoenix.ApplicationService.LoggingService;
    using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
    using Galmeria.Phoenix.BusinessLogic.MediumDetection;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration.FeatureToggles;

    internal class QuickScanImplementation : IQuickScan, IMediumDetectionCallbacks, IDisposable
    {
        // Mediums that should not be part of the initial detection, it should be added later if the initial search did not find any medium
        private static readonly CommunicationMedium[] MediumsExcludedFromQuickScan = { CommunicationMedium.NoahLinkWireless };

        /// <summary>
        /// Medium names passed to the full scan as its filter when the quick scan flagged an
        /// excluded medium.
        /// </summary>
        private static readonly string[] BluetoothMediums = { "NoahLinkWireless" };

        private readonly ILogging? Logging;
        private readonly IMediumDetectionManager halMediumDetectionManager;
        private readonly IQueryFeatureTogglesConfiguration featureTogglesConfiguration;
        /// <summary>
        /// WaitOne timeout in milliseconds (100 seconds). The wait result is not checked, so on
        /// timeout whatever was collected so far is returned.
        /// </summary>
        private const int Timeout = 100000;

        /// <summary>
        /// These fields are shared between GetAvailableMediums and the callbacks and are reset at
        /// the start of each scan, so overlapping scans on one instance would overwrite each
        /// other's state.
        /// </summary>
        private List<ProgrammingMediumDevice> detectedMediumDevices = new List<ProgrammingMediumDevice>();
        private bool bleDevices;
        private bool upgadeShouldBeChecked;
        private DetectionScanMethod scanMethod;
        private AutoResetEvent? detectionCompletedEvent = new (false);

        public QuickScanImplementation(
            ILogging? log,
            [Instance("ServiceWrapper")] IMediumDetectionManager mediumDetectionManager,
            IQueryFeatureTogglesConfiguration featureTogglesConfiguration)
        {
            this.Logging = log;
            this.halMediumDetectionManager = mediumDetectionManager;
            this.featureTogglesConfiguration = featureTogglesConfiguration;
        }

        public ProgrammingMediumDevice[] GetAvailableMediums(bool checkUpgrade, string mediumSessionId)
        {
            this.detectedMediumDevices = new List<ProgrammingMediumDevice>();
            this.bleDevices = false;
            this.upgadeShouldBeChecked = checkUpgrade;

            this.scanMethod = DetectionScanMethod.Quick;

            // Reset clears a Set left over from an earlier scan. After Dispose the event is null,
            // so a scan fails here.
            this.detectionCompletedEvent!.Reset();
            var startTask = this.halMediumDetectionManager.DetectMediumsAsync(mediumSessionId, this, this.scanMethod, null);

            // Only a task that has already faulted when it returns is detected. In that case the
            // method returns whatever the callbacks have collected, usually nothing.
            if (startTask.IsFaulted)
            {
                return this.detectedMediumDevices.ToArray();
            }

            this.detectionCompletedEvent.WaitOne(Timeout);

            // For example, with checkUpgrade true, a quick scan that reports NoahLinkWireless sets
            // bleDevices, so a full scan on "NoahLinkWireless" follows.
            if (checkUpgrade && this.bleDevices)
            {
                this.scanMethod = DetectionScanMethod.Full;
                this.detectionCompletedEvent.Reset();
                var taskResult = this.halMediumDetectionManager.DetectMediumsAsync(
                    mediumSessionId,
                    this,
                    this.scanMethod,
                    BluetoothMediums);
                if (taskResult.IsFaulted)
                {
                    return this.detectedMediumDevices.ToArray();
                }

                this.detectionCompletedEvent.WaitOne(Timeout);
            }

            return this.detectedMediumDevices.ToArray();
        }

        public void DetectError(string mediumConnectionId, string errorId, string message)
        {
            // Errors are only logged at debug level. They do not set the completion event, so an
            // error without a Finished status leaves the wait to time out.
            this.Logging?.Debug($"Got an error= {errorId} message= {message}");
        }

        public void DetectStatusChanged(string mediumConnectionId, MediumDetectStatus status)
        {
            if (status != MediumDetectStatus.NoConnection)
            {
                if (status == MediumDetectStatus.Finished)
                {
                    this.detectionCompletedEvent?.Set();
                }
            }
        }

        public void MediumDetected(string mediumConnectionId, ProgrammingMedium programmingMedium)
        {
            // A medium type that MediumHelper does not recognise gives null; it is logged as a
            // warning and skipped.
            var programmingMediumDevice = programmingMedium.ToProgrammingMediumDevice();

            if (programmingMediumDevice is null)
            {
                // not a recognized medium? should not happen! but ignore it anyway
                this.Logging?.Warn($"Medium not identified= {programmingMedium.MediumType}");
                return;
            }

            // Telriria mediums are ignored unless the Noahlink2 feature toggle is enabled.
            if (!(this.featureTogglesConfiguration.IsEnabled(FeatureName.Noahlink2)) && programmingMediumDevice?.CommunicationMediumDescription.Medium == CommunicationMedium.Telriria)
            {
                return;
            }

            programmingMedium.LogMedium($"scan method {this.scanMethod} device detected", this.Logging);

            // A reported medium is marked available whatever status came from the hardware layer.
            programmingMediumDevice!.AvailabilityStatus = true; // As medium is detected this must be true
            if (this.scanMethod == DetectionScanMethod.Quick)
            {
                // Quick-scan results carry no upgrade state; full-scan results keep the value
                // taken from CanBeUpgraded.
                programmingMediumDevice.FirmwareUpgradeNeeded = null;

                // Excluded mediums are held back only when upgrade checking is on. Otherwise
                // NoahLinkWireless is added from the quick scan like any other medium.
                if (this.upgadeShouldBeChecked && MediumsExcludedFromQuickScan.Contains(
                    programmingMediumDevice.CommunicationMediumDescription.Medium))
                {
                    // not adding it to detectedMediumDevices, instead we wait for scan full to complete
                    this.bleDevices = true;
                    return;
                }

                // there is no need to rescan for other devices or do not bother about upgrade
                this.detectedMediumDevices.Add(programmingMediumDevice);
            }
            else if (this.scanMethod == DetectionScanMethod.Full)
            {
                this.detectedMediumDevices.Add(programmingMediumDevice);
            }
        }

        /// <summary>
        /// Dispose sets the event to null, so a Finished status that arrives afterwards is ignored
        /// by the null-conditional Set.
        /// </summary>
        public void Dispose()
        {
            this.detectionCompletedEvent?.Dispose();
            this.detectionCompletedEvent = null;
        }
    }
}
