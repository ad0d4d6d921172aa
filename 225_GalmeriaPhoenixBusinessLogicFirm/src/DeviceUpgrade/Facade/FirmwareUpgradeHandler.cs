/*
 * Runs one firmware upload through a device's firmware upgrade interface and turns its events into
 * the facade's event types, tagged with serial number and session id. Upload validates the
 * package, subscribes to the device events, then starts programming. Failures before programming
 * raise UploadFailed synchronously. After success or failure the device subscriptions are removed,
 * and progress passes only when the remaining time drops.
 */
using System;
using Galmeria.Cosmos;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade.Facade
{
    internal class FirmwareUpgradeHandler : ILoggable
    {
        public event EventHandler<CosmosDeviceUploadFailedEventArgs> UploadFailed;
        public event EventHandler<CosmosDeviceUploadProgressEventArgs> ProgressChanged;
        public event EventHandler<CosmosDeviceUploadSucceededEventArgs> UploadSucceeded;
        /// <summary>
        /// Lowest remaining time forwarded so far, in seconds. Upload resets it to MaxValue so that
        /// the first progress event always passes.
        /// </summary>
        private double lastTimeRemainingInSec;

        private readonly IFirmwareUpgrade firmwareUpgrade;
        private readonly ILogging logging;
        private readonly string deviceUpgradeSessionId;
        private readonly int serialNumber;

        // BEGIN Constructors
        public FirmwareUpgradeHandler(int serialNumber,
                                        string deviceUpgradeSessionId,
                                        IFirmwareUpgrade firmwareUpgrade,
                                        ILogging logging)
        {
            this.serialNumber = serialNumber;
            this.firmwareUpgrade = firmwareUpgrade;
            this.logging = logging;
            this.deviceUpgradeSessionId = deviceUpgradeSessionId;
        }

        // END Constructors

        public void Upload(string packageFile)
        {
            lastTimeRemainingInSec = double.MaxValue;
            // Removes handlers left from an earlier Upload on this instance so they are never
            // attached twice.
            UnsubscribeFromEvents();

            this.Log().Debug($"Verifying upgrade package for device with serialNumber: {serialNumber}. Path is {packageFile}");

            // The path goes to ValidateFirmware before the empty-path check below, so that check
            // only sees a path the validator accepted.
            if (firmwareUpgrade.ValidateFirmware(packageFile) == false)
            {
                RaiseUploadFailed("Package verification for the device failed.");
                this.Log().Debug($"Verification of upgrade package failed. Device serial number: {serialNumber}. Package path: {packageFile}");
                return;
            }

            if (string.IsNullOrEmpty(packageFile))
            {
                RaiseUploadFailed("Upload package path is empty.");
                this.Log().Debug($"Can't upload firmware on device with serialNumber: {serialNumber}. Package file path is empty.");
                return;
            }

            this.Log().Debug($"Uploading firmware to device with serialNumber: {serialNumber}. Path is {packageFile}");

            // Handlers must be attached before ProgramFirmware so that events raised during
            // programming reach them.
            firmwareUpgrade.UploadSucceeded += FirmwareUpgradeOnUploadSucceeded;
            firmwareUpgrade.UploadFailed += FirmwareUpgradeOnUploadFailed;
            firmwareUpgrade.ProgressChanged += FirmwareUpgradeOnProgressChanged;

            try
            {
                firmwareUpgrade.ProgramFirmware(packageFile);
            }
            catch (Exception e)
            {
                // An exception from programming becomes an UploadFailed event, and the device
                // handlers are removed so later device events are ignored.
                RaiseUploadFailed("Cosmos device error during firmware upload.");
                this.Log().Error("Cosmos device error during firmware upload.", e);
                UnsubscribeFromEvents();
            }
        }

        private void FirmwareUpgradeOnProgressChanged(object sender, FirmwareProgressEventArgs e)
        {
            // Remaining times of 30, 25, 27 and 20 seconds forward only 30, 25 and 20; a value
            // equal to the last forwarded one is also dropped.
            var itemInSeconds = e.TimeRemaining.TotalSeconds;

            //This handles the SDK bug for some of the devices
            if (itemInSeconds < lastTimeRemainingInSec)
            {
                lastTimeRemainingInSec = itemInSeconds;
                ProgressChanged?.Invoke(this, new CosmosDeviceUploadProgressEventArgs(serialNumber, e.TimeRemaining, e.Percentage, deviceUpgradeSessionId));
            }
        }

        private void FirmwareUpgradeOnUploadFailed(object sender, UpgradeFailedEventArgs e)
        {
            // Forwards the device's error text, then detaches, because the upload has finished.
            var eventArgs = new CosmosDeviceUploadFailedEventArgs(serialNumber, e.sErrorMessage, deviceUpgradeSessionId);
            UploadFailed?.Invoke(this, eventArgs);
            UnsubscribeFromEvents();
        }

        private void FirmwareUpgradeOnUploadSucceeded(object sender, EventArgs e)
        {
            // Forwards success, then detaches so that no later progress reaches subscribers.
            var eventArgs = new CosmosDeviceUploadSucceededEventArgs(serialNumber, deviceUpgradeSessionId);
            UploadSucceeded?.Invoke(this, eventArgs);
            UnsubscribeFromEvents();
        }

        private void UnsubscribeFromEvents()
        {
            // Removing a handler that is not attached has no effect, so this is harmless when
            // called before any subscription.
            firmwareUpgrade.UploadSucceeded -= FirmwareUpgradeOnUploadSucceeded;
            firmwareUpgrade.UploadFailed -= FirmwareUpgradeOnUploadFailed;
            firmwareUpgrade.ProgressChanged -= FirmwareUpgradeOnProgressChanged;
        }

        private void RaiseUploadFailed(string errorMessage)
        {
            // Raises the failure without touching the subscriptions; the caller decides whether to
            // detach.
            var eventArgs = new CosmosDeviceUploadFailedEventArgs(serialNumber, errorMessage, deviceUpgradeSessionId);
            UploadFailed?.Invoke(this, eventArgs);
        }

        public ILogging Logging => logging;
    }
}
