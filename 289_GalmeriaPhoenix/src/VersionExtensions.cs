using System;

namespace Galmeria.Phoenix
{
    internal static class VersionExtensions
    {
        /// <summary>
        /// Rebuilds the Version with the same number of components, because the unset parts of a
        /// Version are -1. Example: 1.2.3 copies as 1.2.3, with Revision still -1.
        /// </summary>
        public static Version Copy(this Version version)
        {
            // Version(Int32, Int32, Int32, Int32) - major, minor, build, revision
            if (version.Revision > -1)
            {
                return new Version(version.Major, version.Minor, version.Build, version.Revision);
            }

            // Version(Int32, Int32, Int32) - major, minor, build
            if (version.Build > -1)
            {
                return new Version(version.Major, version.Minor, version.Build);
            }

            // Version(Int32, Int32) - major, minor
            return new Version(version.Major, version.Minor);
        }
    }
}
