using System;

namespace Syrora.MpConfig.Core
{
    public static class VersionExtensions
    {
        /// <summary>
        /// Checks if the given version is equal in <see cref="Version.Major"/> and <see cref="Version.Minor"/>
        /// with the other given version.
        /// </summary>
        public static bool MajorMinorEquals(this Version? a, Version? b)
        {
            // A null on either side gives false, so two null versions are not equal.
            return a != null &&
                   b != null &&
                   a.Major == b.Major &&
                   a.Minor == b.Minor;
        }

        /// <inheritdoc cref="MajorMinorEquals(Version, Version)"/>
        public static bool MajorMinorEquals(this Version a, string b)
        {
            // new Version(b) throws when b is null or cannot be parsed, e.g. "1" with only one
            // part.
            return a.MajorMinorEquals(new Version(b));
        }

        /// <summary>
        /// Check if the given version is equal in <see cref="Version.Major"/> and <see cref="Version.Minor"/> 
        /// and <see cref="Version.Build"/> with the other given version.
        /// </summary>
        public static bool MajorMinorBuildEquals(this Version a, Version b)
        {
            // Build is -1 when it was not given, so 1.2 and 1.2.0 are not equal here.
            return a.MajorMinorEquals(b) &&
                   a.Build == b.Build;
        }

        /// <summary>
        /// Returns a new <see cref="Version"/> holding only the <see cref="Version.Major"/> and
        /// <see cref="Version.Minor"/> parts of the given version.
        /// </summary>
        public static Version ToMajorMinor(this Version version)
        {
            return new Version(version.Major, version.Minor);
        }
    }
}
