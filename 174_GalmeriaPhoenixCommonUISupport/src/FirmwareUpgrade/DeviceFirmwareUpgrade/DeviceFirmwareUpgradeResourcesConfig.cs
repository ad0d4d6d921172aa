namespace Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.DeviceFirmwareUpgrade
{
    /// <summary>
    /// Wrapper class for Device names and resources between console and UI presentations.
    /// </summary>
    public class DeviceFirmwareUpgradeResourcesConfig
    {
        /// <summary>
        /// Gets or sets the String resource key for upgrade available estimated time.
        /// The string key format item contains the estimated time "0:04:58".
        /// Item is the same as in <see cref="DeviceFirmwareUpgradeViewModelBase.TimeToUpdateDevice"/>.
        /// </summary>
        public string UpgradeAvailableEstimatedTimeStringKey { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the String resource key shown upon success of the update.
        /// </summary>
        public string UpgradeSucceededStringKey { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the Graphic resource key shown upon success of the update.
        /// </summary>
        public string UpgradeSucceededGraphicKey { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the String resource key for a failed update.
        /// </summary>
        public string UpgradeFailedStringKey { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the Graphic resource key for a failed update.
        /// </summary>
        public string UpgradeFailedGraphicKey { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the String resource key for Internet Connectivity Error.
        /// </summary>
        public string InternetConnectivityErrorStringKey { get; set; } = string.Empty;

        /// <summary>
        /// The following strings are implementation details of <see cref="DeviceFirmwareUpgradeViewModelBase"/>.
        /// </summary>
        public string TotalEstimatedTimeFormattedStringKey = string.Empty;

        /// <summary>
        /// The following strings are implementation details of <see cref="DeviceFirmwareUpgradeViewModelBase"/>.
        /// </summary>
        public string DeviceTabAutomationId = string.Empty;

        /// <summary>
        /// The following strings are implementation details of <see cref="DeviceFirmwareUpgradeViewModelBase"/>.
        /// </summary>
        public string FinishedStatusPrefix = string.Empty;
    }
}
