using System;
using System.IO;

namespace Syrora.MpConfig.PackageUpdates
{
    /// <summary>
    /// Local store of update packages, keyed by DduPackageIdentification.
    /// </summary>
    public interface IDduPackageCache
    {
        /// <summary>
        /// Gets a value indicating whether the cache is enabled, i.e. if caching can be performed.
        /// </summary>
        /// <value><c>true</c> if the cache can be accessed; otherwise, <c>false</c>.</value>
        bool IsCachingEnabled { get; }

        /// <summary>
        /// Try to get a locally cached package. If the package is not available locally, the package remains unassigned and the method returns <c>false</c>.
        /// </summary>
        /// <returns><c>true</c>, if the package was queried successfully, <c>false</c> otherwise.</returns>
        /// <param name="wantedPackage">The wanted package.</param>
        /// <param name="updatePackageJson">The string representation of the update package.</param>
        bool TryGetPackage(DduPackageIdentification wantedPackage, out string updatePackageJson);

        /// <summary>
        /// Query the cache for upgrade packages compatible with the current package.
        /// </summary>
        /// <returns>The compatible packages; an empty collection if no compatible packages were found.</returns>
        /// <param name="packageCategory">The category of the current package.</param>
        /// <param name="signingKeyId">The signing key id of the current package.</param>
        /// <param name="currentPackageVersion">The version of the current package.</param>
        DduPackageIdentification[] QueryCompatiblePackages(PackageCategory packageCategory, byte signingKeyId, Version currentPackageVersion);

        /// <summary>
        /// Query the cache for a specific upgrade package
        /// </summary>
        /// <returns>The specific package; null if no matching package were found.</returns>
        DduPackageIdentification QuerySpecificPackage(DduPackageIdentification currentPackage);

        /// <summary>
        /// Adds a package to the locally cached packages. If the package is already cached, the new package replaces the old one.
        /// </summary>
        /// <param name="dduPackageIdentification">The package to cache.</param>
        /// <param name="stream">Stream containing the package.</param>
        void AddPackage(DduPackageIdentification dduPackageIdentification, Stream stream);

        /// <summary>
        /// Clears the local cache.
        /// </summary>
        void ClearLocalCache();
    }
}
