namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    /// <summary>
    /// Interface for wrapper around configurable properties
    /// Used to access properties directly without open/disposing the configurationProvider such as the FirmwareUpgradeConfigurationProvider.
    /// </summary>
    internal interface IUpgraderConfiguration
    {
        /// <summary>
        /// Gets the common application data folder
        /// </summary>
        string CommonApplicationData { get; }

        /// <summary>
        /// Gets the version of the running Fitting Software application
        /// </summary>
        string FittingSoftwareVersion { get; }

        /// <summary>
        /// Gets the market name combine with softwarerevision
        /// </summary>
        string MarketName { get; }

        /// <summary>
        /// Gets the temporary body server package location.
        /// </summary>
        string UpdatePackageFolder { get; }

        /// <summary>
        /// Gets the temporary manufacturer.
        /// </summary>
        string Manufacturer { get; }

        /// <summary>
        /// Determines whether firmware upgrade calls are disabled by configuration.
        /// </summary>
        /// <param name="preferredUpdateMode">The preferred update mode.</param>
        /// <returns>True if calls are disabled and false otherwise.</returns>
        bool AreFirmwareUpgradeCallsDisabled(UpdateMode preferredUpdateMode);
    }
}
