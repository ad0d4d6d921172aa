using System;

namespace Syrora.MpConfig
{
    /// <summary>
    /// Development model details for an instrument. The checksums are nullable, so a missing value
    /// can be told apart from zero.
    /// </summary>
    public class DevelopmentModelDetails
    {
        /// <summary>
        /// Indicates if the provided instrument is a development model
        /// </summary>
        public bool IsDevelopmentModel;

        /// <summary>
        /// The release package version
        /// </summary>
        public Version ReleasePackageVersion;

        /// <summary>
        /// The Channolo Hardware EU CRC
        /// </summary>
        public uint? ConfigurationPackageChecksum;

        /// <summary>
        /// The native config package CRC
        /// </summary>
        public uint? ESPlatformChecksum;
    }
}
