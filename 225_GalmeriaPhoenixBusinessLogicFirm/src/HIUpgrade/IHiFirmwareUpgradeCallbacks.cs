namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade
{
    /// <summary>
    /// Interface for callbacks from the firmware upgrade.
    /// </summary>
    internal interface IHiFirmwareUpgradeCallbacks
    {
        /// <summary>
        /// Raises the instrument detection status changed event.
        /// </summary>
        /// <param name="upgradeSessionId">The upgrade session identifier.</param>
        /// <param name="detectId">The detect identifier.</param>
        /// <param name="status">The status.</param>
        /// <param name="detectedHIs">The detected hi's.</param>
        void RaiseInstrumentDetectionStatusChanged(string upgradeSessionId, string detectId, DetectionStatus status, Sideable<FirmwareUpgrade.HiDetectionData> detectedHIs);

        /// <summary>
        /// Raises instrument upgrade succeeded.
        /// </summary>
        /// <param name="upgradeSessionId">The upgrade session id.</param>
        /// <param name="detectId">The detect identifier.</param>
        /// <param name="side">The side.</param>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="newVersion">The new version.</param>
        /// <param name="bondingListRestoreStatus">The bonding list restore status.</param>
        void RaiseInstrumentUpgradeSucceeded(string upgradeSessionId, string detectId, StrictSide side, string serialNumber, string newVersion, BondingListRestoreStatus bondingListRestoreStatus);

        /// <summary>
        /// Raises price point change succeeded.
        /// </summary>
        /// <param name="upgradeSessionId">The upgrade session id.</param>
        /// <param name="detectId">The detect identifier.</param>
        /// <param name="side">The side.</param>
        /// <param name="newInternalInstrumentModel">The new internal instrument model.</param>
        /// <param name="oldInternalInstrumentModel">The old internal instrument model.</param>
        void RaisePricePointChangeSucceeded(string upgradeSessionId, string detectId, StrictSide side, string newInternalInstrumentModel, string oldInternalInstrumentModel);

        /// <summary>
        /// Raises the instrument upgrade error event.
        /// </summary>
        /// <param name="upgradeSessionId">The upgrade session identifier.</param>
        /// <param name="detectId">The detect identifier.</param>
        /// <param name="side">The side.</param>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="error">The error.</param>
        void RaiseInstrumentUpgradeError(string upgradeSessionId, string detectId, StrictSide side, string serialNumber, UpgradeError error);

        /// <summary>
        /// Raise event that an instrument upgrade cloud communication occurred.
        /// </summary>
        /// <param name="upgradeSessionId">The upgrade session identifier.</param>
        /// <param name="detectId">The detect identifier.</param>
        /// <param name="side">The side.</param>
        /// <param name="serialNumber">The serial number.</param>
        void RaiseInstrumentUpgradeCloudCommunicationOccurred(string upgradeSessionId, string detectId, StrictSide side, string serialNumber);

        /// <summary>
        /// Raises the event that the bonding list backup failed.
        /// </summary>
        /// <param name="upgradeSessionId">The upgrade session id.</param>
        /// <param name="detectId">The detect identifier.</param>
        /// <param name="rechargeable">If this is a rechargeable instrument</param>
        void RaiseBondingListBackupFailed(string upgradeSessionId, string detectId, bool rechargeable);

        /// <summary>
        /// Raises the instrument upgrade aborted event.
        /// </summary>
        /// <param name="upgradeSessionId">The upgrade session identifier.</param>
        /// <param name="detectId">The detect identifier.</param>
        /// <param name="upgradeAbortionReason">The upgrade abortion reason.</param>
        void RaiseInstrumentUpgradeAborted(string upgradeSessionId, string detectId, UpgradeAbortionReason upgradeAbortionReason);

        /// <summary>
        /// Raises the instrument upgrade started.
        /// </summary>
        /// <param name="upgradeSessionId">The upgrade session identifier.</param>
        /// <param name="detectId">The detect identifier.</param>
        /// <param name="side">The side.</param>
        void RaiseInstrumentUpgradeStarted(string upgradeSessionId, string detectId, StrictSide side);

        /// <summary>
        /// Raises the instrument detection on wrong side event.
        /// </summary>
        /// <param name="upgradeSessionId">The upgrade session identifier.</param>
        /// <param name="detectId">The detect identifier.</param>
        void RaiseInstrumentDetectedOnWrongSide(string upgradeSessionId, string detectId);
    }
}
