using System;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Hearing instrument parameter compatibility options
    /// </summary>
    [Flags]
    public enum HipcConfigurationCompareOptions
    {
        /// <summary>
        /// Options are not defined. Just simple good old comparison in typical situations.
        /// </summary>
        None = 0,

        /// <summary>
        /// Mind that HIPC parameters do not have anything like side none if there is not speaker!
        /// </summary>
        ConsiderRemovableSpeaker = 1,

        /// <summary>
        /// Ignores acoustics when comparing the HIPC configuration
        /// </summary>
        IgnoreAcoustics = 2,

        /// <summary>
        /// Ignores release_package_version when comparing the HIPC configuration
        /// </summary>
        IgnoreReleasePackageVersion = 4,

        // The names the instrument selection (179) compares by: the plain comparison (versions included; a HIPC
        // configuration holds no serial number to leave out) and the one without the release package version
        Default = None,
        CompareVersions = None,
        WithoutSerialNumber = None,
        WithoutReleasePackageVersion = IgnoreReleasePackageVersion,
    }
}
