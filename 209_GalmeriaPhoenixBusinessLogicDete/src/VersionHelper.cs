/*
 * Reduces a release package version to its major and minor parts and passes null through.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine
{
    internal class VersionHelper
    {
        public static Version ExtractVersion(Version releasePackageVersion)
        {
            if (releasePackageVersion == null)
            {
                return null;
            }

            return new Version(releasePackageVersion.Major, releasePackageVersion.Minor);
        }
    }
}
