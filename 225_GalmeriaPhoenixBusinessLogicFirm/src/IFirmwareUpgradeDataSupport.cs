namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    /// <summary>
    /// Provides functionality for converting data from one type to another when retrieving and handling update packages.
    /// </summary>
    public interface IFirmwareUpgradeDataSupport
    {
        /// <summary>
        /// Creates the update package identification data (UPID).
        /// </summary>
        /// <param name="instrument">Instrument in question.</param>
        /// <param name="locale">Optional legal market locale.</param>
        /// <returns>The created UPID.</returns>
        UpgradeSession.UpdatePackageIdentificationData CreateUpgradePackageIdentificationData(InstrumentInfo instrument, string locale = null);

        /// <summary>
        /// Converts upg-session UPID to hal specific UPID.
        /// </summary>
        /// <param name="source">UPID to convert.</param>
        /// <param name="softwareRevisionString">Can be null or empty.</param>
        /// <returns>UPID.</returns>
        DeviceUpdate.UpdatePackageIdentificationData CreateHalUpgradePackageIdentificationData(UpgradeSession.UpdatePackageIdentificationData source, string softwareRevisionString);

        /// <summary>
        /// Updates instrument data.
        /// </summary>
        /// <param name="instrumentData">instrument data to update.</param>
        /// <param name="firmwareUpdatePackage">firmware update package v1.</param>
        void UpdateInstrumentDataFromUpdatePackageV1(UpgradeSession.InstrumentData instrumentData, UpgradeSession.FirmwareUpdatePackage firmwareUpdatePackage);

        /// <summary>
        /// Updates instrument data.
        /// </summary>
        /// <param name="instrumentData">instrument data to update.</param>
        /// <param name="firmwareUpdatePackage">firmware update package v2.</param>
        /// <param name="scope">upgrade scope</param>
        void UpdateInstrumentDataFromUpdatePackageV2(UpgradeSession.InstrumentData instrumentData, UpgradeSession.FirmwareUpdatePackage firmwareUpdatePackage, FirmwareUpgrade.UpgradeScope scope);
    }
}
