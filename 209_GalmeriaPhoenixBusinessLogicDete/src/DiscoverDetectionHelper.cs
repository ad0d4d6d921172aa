/*
 * Cuts a release package version down to major and minor, so build and revision play no part in
 * comparisons. For example, 4.1.7 becomes 4.1, and null stays null.
 */
using System;
using Syrora.MpConfig;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectEngine
{
    static class DiscoverDetectionHelper
    {
        public static Version? ExtractVersion(this Version? releasePackageVersion)
        {
            if (releasePackageVersion == null)
            {
                return null;
            }

            return new Version(releasePackageVersion.Major, releasePackageVersion.Minor);
        }
    }
}
