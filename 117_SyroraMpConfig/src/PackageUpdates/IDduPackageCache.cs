/*
 * Describes a local package cache keyed by DduPackageIdentification, with a flag for whether
 * caching is on, JSON look-up of a stored package, queries by category, signing key and version,
 * adding from a stream, and clearing.
 */
using System;
using System.IO;

namespace Syrora.MpConfig.PackageUpdates;

public interface IDduPackageCache
{
    bool IsCachingEnabled { get; }

    bool TryGetPackage(DduPackageIdentification wantedPackage, out string? updatePackageJson);

    DduPackageIdentification[] QueryCompatiblePackages(PackageCategory packageCategory, byte signingKeyId,
        Version? currentPackageVersion);

    DduPackageIdentification? QuerySpecificPackage(DduPackageIdentification currentPackage);

    void AddPackage(DduPackageIdentification dduPackageIdentification, Stream stream);

    void ClearLocalCache();
}
