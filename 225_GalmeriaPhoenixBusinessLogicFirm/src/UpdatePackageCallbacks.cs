/*
 * Handles a firmware update package received from the cloud for one session and side. It checks
 * that the package is newer than the instrument firmware and has valid zip data, caches it by
 * serial and reports the result through NotificationCallbacks. The base class holds the instrument
 * selection and the notification callbacks; this class adds the cache and the session id and side
 * used as its keys.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    internal class UpdatePackageCallbacks : UpdatePackageInfoCallbacksBase<FirmwareUpdatePackage>
    {
        private readonly IUpdatePackageCacheSupport updatePackageCacheSupport;
        private readonly string hiUpgradeSessionId;
        private readonly StrictSide side;

        public UpdatePackageCallbacks(
            string hiUpgradeSessionId, 
            StrictSide side,
            InstrumentSelectionData instrumentSelection, 
            NotificationCallbacks notificationCallbacks, 
            IUpdatePackageCacheSupport updatePackageCacheSupport,
            ILogging<OnlineWirelessUpgradeController>? logging = null)
            : base(instrumentSelection, notificationCallbacks, logging)
        {
            this.hiUpgradeSessionId = hiUpgradeSessionId;
            this.side = side;
            this.updatePackageCacheSupport = updatePackageCacheSupport;
        }

        /// <summary>
        /// Notifies availability only when the package is newer than the instrument firmware and its
        /// zip data is valid. Invalid zip data is reported as not available; an older package is
        /// neither cached nor sent.
        /// </summary>
        protected override void HandleResponsePayload(InstrumentSelectionData instrument, FirmwareUpdatePackage responsePayload)
        {
            // A null payload is rejected with an exception rather than reported as "not
            // available".
            if (responsePayload == null)
            {
                throw new System.NullReferenceException($"UpdatePackageCallbacks - ResponsePayload downloaded from cloud in Success scenario cannot be null");
            }

            var packageVersion = StringFormatter.DecodeCloudVersionString(
                                    responsePayload.UpdatePackageIdentificationData.FinalImageVersion);
            // The zip data is wrapped so its validity can be checked and its SoftwareRevision
            // read. That revision becomes the reported version, not the decoded cloud version.
            var update = new PackageZipDataV1(responsePayload.ZipData, this.Log().CreateLogging<PackageZipDataV1>());

            // CompareTo must be greater than 0, so only a strictly newer package passes. For
            // example, a package at 2.1 against firmware 2.1 fails this check; if its zip data is
            // valid, no notification is sent at all.
            if (packageVersion.CompareTo(instrument.FirmwareVersion) > 0
                && update.IsValid())
            {
                this.updatePackageCacheSupport.EnsureUpdatePackageCacheForSerial(this.hiUpgradeSessionId, this.side, instrument.SerialNumber, responsePayload);

                // The serial is written into the package's identification data only after the
                // package has been cached by serial, and it passes through HandleNullSerial first.
                responsePayload.UpdatePackageIdentificationData.SerialNumber = StringFormatter.HandleNullSerial(instrument.SerialNumber);
                
                this.NotificationCallbacks.FirmwareUpgradeIsAvailable(new FirmwareUpgradeAvailabilityData()
                {
                    Version = update.SoftwareRevision,
                    PackageAvailable = true,
                    ReleaseNotes = responsePayload.ReleaseNotes,
                    SerialNumber = instrument.SerialNumber,
                    IsOfflineUpdate = false
                }.ToXmlString());
            }
            else if (!update.IsValid())
            {
                this.NotificationCallbacks.FirmwareUpgradeIsNotAvailable();
            }
        }
   }
}
