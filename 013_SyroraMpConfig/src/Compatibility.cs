namespace Syrora.MpConfig
{
    /// <summary>
    /// Encapsulation for interface compatibility version information.
    /// </summary>
    public class CompatibilityInformation
    {
        /// <summary>
        /// Gets or sets the package generation number.
        /// </summary>
        public System.Version Generation { get; set; }

        /// <summary>
        /// Gets or sets the prodregs map version.
        /// </summary>
        public System.Version ProdRegsMapVersion { get; set; }

        /// <summary>
        /// Gets or sets the final image version.
        /// </summary>
        public System.Version FinalImageVersion { get; set; }

        /// <summary>
        /// Gets or sets the release package version.
        /// </summary>
        public System.Version ReleasePackageVersion { get; set; }

        /// <summary>
        /// Gets or sets the runtime memory map version.
        /// </summary>
        public System.Version RuntimeMemoryMapVersion { get; set; }

        /// <summary>
        /// Gets or sets the runtime command map version.
        /// </summary>
        public System.Version RuntimeCommandMapVersion { get; set; }

        /// <summary>
        /// Gets or sets the hardware platform configuration.
        /// </summary>
        public uint HardwarePlatformConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the version of the hardware platform configuration.
        /// </summary>
        public System.Version HardwarePlatformConfigurationVersion { get; set; }

        /// <summary>
        /// Gets or sets the primary app version.
        /// </summary>
        public System.Version PrimaryAppVersion { get; set; }

        /// <summary>
        /// Gets or sets the maintenance app version.
        /// </summary>
        public System.Version MaintenanceAppVersion { get; set; }

        /// <summary>
        /// Gets or sets the generic model.
        /// </summary>
        public uint GenericModel { get; set; }

        /// <summary>
        /// Gets or sets the version of the generic model.
        /// </summary>
        public System.Version GenericModelVersion { get; set; }

        /// <summary>
        /// Gets or sets the HIID interface version.
        /// </summary>
        public System.Version HiidInterfaceVersion { get; set; }
    }
}
