namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    /// <summary>
    /// Enumeration for different types of upgrades
    /// </summary>
    public enum UpgradeCommunicationMode
    {
        /// <summary>
        /// Wired upgrade
        /// </summary>
        Wired,

        /// <summary>
        /// Wireless upgrade
        /// </summary>
        Wireless,

        /// <summary>
        /// Undefined upgrade
        /// </summary>
        /// <remarks>Used when we are unable to determine if it is a wireless or wired instrument</remarks>
        Undefined
    }
}
