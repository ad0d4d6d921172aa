/*
 * Stores downloaded package archives on disk in one folder per category. Two XML metadata files
 * per category index them, one for downloads and one for installed packages. The in-memory map
 * from package identification to hashed file name is built lazily on first access by reading both
 * files, and ClearLocalCache resets it so the next access rebuilds it. Every public member checks
 * IsCachingEnabled before its argument checks, and when caching is off it does nothing or returns
 * an empty, false or null result. AddPackage writes an archive and records it in the download
 * metadata, and TryGetPackage reads the package JSON back out of an archive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;
using Syrora.MpConfig.Composition;
using Syrora.MpConfig.Core;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Syrora.MpConfig.PackageUpdates
{
    internal class DduPackageCache : IDduPackageCache
    {
        private readonly IConfigurationDataAddressProvider configurationAdressProvider;
        private readonly IDduPackageCacheConfiguration dduPackageCacheConfiguration;
        private readonly ILoggerFactory loggerFactory;
        private ILogger logger;

        /// <summary>
        /// Null until PackageCache is first read, and again after ClearLocalCache; it also stays
        /// null while caching is disabled, because PopulateCache returns null then.
        /// </summary>
        private IDictionary<DduPackageIdentification, string> packageCache;

        private ILogger Logger => logger ??= loggerFactory?.CreateLogger<DduPackageCache>() ?? NullLogger<DduPackageCache>.Instance;
        private IDictionary<DduPackageIdentification, string> PackageCache
        {
            get
            {
                // When PopulateCache returns null the field stays null, so the next access
                // repopulates again.
                if (packageCache == null)
                {
                    packageCache = PopulateCache();
                }

                return packageCache;
            }
        }

        private IDictionary<DduPackageIdentification, string> PopulateCache()
        {
            if (!IsCachingEnabled)
            {
                return null;
            }

            var packageFiles = new Dictionary<DduPackageIdentification, string>();

            // Categories are scanned with the download file before the installed file. When the
            // same identification appears in both, the download entry's file name is kept, because
            // later duplicates are skipped.
            var packageCategories = Enum.GetValues(typeof(PackageCategory));
            var cacheTypeValues = new[] { CacheType.Download, CacheType.Installed };
            foreach (PackageCategory category in packageCategories)
            {
                foreach (var type in cacheTypeValues)
                {
                    if (TryLoadMetadataFile(type, category, out var document, out var filePath))
                    {
                        var hasChanged = false;
                        // ToList snapshots the elements so that removing stale ones inside the
                        // loop does not disturb the enumeration.
                        foreach (var element in document.Elements("Package").ToList())
                        {
                            var encryptedFileName = element.Value;
                            // An entry whose archive file no longer exists is removed from the
                            // in-memory XML and never added to the map.
                            if (!File.Exists(GetFilePath(category, encryptedFileName)))
                            {
                                //cleaning up non-existent cache references
                                element.Remove();
                                hasChanged = true;
                                continue;
                            }

                            var metaData = element.ToPackageIdentification(category);
                            if (!packageFiles.TryGetValue(metaData, out _))
                            {
                                packageFiles.Add(metaData, encryptedFileName);
                            }
                        }

                        if (hasChanged)
                        {
                            // Only the download metadata is written back with stale entries
                            // pruned; the installed file on disk is left unchanged.
                            if (type == CacheType.Download)
                            {
                                document.Save(filePath);
                            }
                        }
                    }
                }
            }

            return packageFiles;
        }

        [ImportingConstructor]
        public DduPackageCache([Instance(IsOptional = true)] IConfigurationDataAddressProvider configurationAdressProvider,
                               [Instance(IsOptional = true)] IDduPackageCacheConfiguration dduPackageCacheConfiguration,
                               [Instance(IsOptional = true)] ILoggerFactory loggerFactory)
        {
            this.configurationAdressProvider = configurationAdressProvider;
            this.dduPackageCacheConfiguration = dduPackageCacheConfiguration;
            this.loggerFactory = loggerFactory;
        }

        /// <summary>
        /// Missing configuration counts as disabled.
        /// </summary>
        public bool IsCachingEnabled => dduPackageCacheConfiguration?.IsCachingEnabled ?? false;

        /// <summary>
        /// For each language and speaker type, returns the newest cached package with the same
        /// major version as currentPackageVersion and a matching signing key. Because the enabled
        /// check runs first, a null version with caching off returns an empty array instead of
        /// throwing.
        /// </summary>
        public DduPackageIdentification[] QueryCompatiblePackages(PackageCategory packageCategory, byte signingKeyId, Version currentPackageVersion)
        {
            if (!IsCachingEnabled)
            {
                return Array.Empty<DduPackageIdentification>();
            }
            if (currentPackageVersion is null)
            {
                throw new ArgumentNullException(nameof(currentPackageVersion));
            }

            return DduPackageCategoryHelper.GetLatestPackage(packageCategory,
                                                             signingKeyId,
                                                             currentPackageVersion,
                                                             PackageCache.Keys);
        }

        public DduPackageIdentification QuerySpecificPackage(DduPackageIdentification currentPackage)
        {
            if (!IsCachingEnabled)
            {
                return null;
            }
            if (currentPackage is null)
            {
                throw new ArgumentNullException(nameof(currentPackage));
            }

            // The helper then narrows this set to the current package's language and speaker type.
            // It returns the newest match, which is the current package itself when that is the
            // newest one cached, or null when nothing matches.
            var compatiblePackages = QueryCompatiblePackages(currentPackage.PackageCategory,
                                                             currentPackage.SigningKeyId,
                                                             currentPackage.PackageVersion);

            return DduPackageCategoryHelper.GetLatestPackage(currentPackage, compatiblePackages);
        }

        public bool TryGetPackage(DduPackageIdentification wantedPackage, out string updatePackageJson)
        {
            updatePackageJson = null;

            if (!IsCachingEnabled)
            {
                return false;
            }
            if (wantedPackage is null)
            {
                throw new ArgumentNullException(nameof(wantedPackage));
            }

            // Lookup relies on the equality and hashing of DduPackageIdentification as a
            // dictionary key.
            if (!PackageCache.TryGetValue(wantedPackage, out var encryptedFileName))
            {
                return false;
            }

            try
            {
                var packageCategory = wantedPackage.PackageCategory;
                var filePath = GetFilePath(packageCategory, encryptedFileName);
                // Opens the archive as a zip and returns the text of its category JSON entry. A
                // missing file, a bad archive or a missing entry is logged and reported as false,
                // with the out value left null.
                updatePackageJson = DduPackageCategoryHelper.ExtractPackage(packageCategory, filePath);
                return true;
            }
            catch (Exception e)
            {
                Logger.LogError("An error occured while deserializing the package JSON: " + e.Message);
            }

            return false;
        }

        /// <summary>
        /// Deletes every downloaded archive of each category that is not also listed in that
        /// category's installed metadata, then deletes the download metadata file itself. Installed
        /// archives survive.
        /// </summary>
        public void ClearLocalCache()
        {
            if (!IsCachingEnabled)
            {
                return;
            }

            var packageCategories = Enum.GetValues(typeof(PackageCategory));
            foreach (PackageCategory category in packageCategories)
            {
                if (TryLoadMetadataFile(CacheType.Download, category, out var downloadDocument, out var downloadFilePath))
                {
                    IEnumerable<string> installedFiles;
                    if (TryLoadMetadataFile(CacheType.Installed, category, out var installedDocument, out _))
                    {
                        installedFiles = installedDocument.Elements("Package").Select(e => e.Value);
                    }
                    else
                    {
                        installedFiles = Enumerable.Empty<string>();
                    }

                    foreach (var fileName in downloadDocument.Elements("Package").Select(e => e.Value))
                    {
                        var filePath = GetFilePath(category, fileName);
                        // Matching is by file name; the same identification always hashes to the
                        // same name, so shared packages are recognised.
                        if (installedFiles.Contains(fileName))
                        {
                            continue;
                        }

                        if (File.Exists(filePath))
                        {
                            DeleteFileSafely(filePath);
                        }
                    }

                    // The metadata file is removed even when some archive deletions failed,
                    // because those failures are only logged.
                    DeleteFileSafely(downloadFilePath);
                }
            }

            // Forces the map to be rebuilt from disk on next access.
            packageCache = null;
        }

        public void AddPackage(DduPackageIdentification dduPackageIdentification, Stream stream)
        {
            if (!IsCachingEnabled)
            {
                return;
            }

            if (dduPackageIdentification is null)
            {
                throw new ArgumentNullException(nameof(dduPackageIdentification));
            }
            if (stream is null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            // If the entry exists and its file is still on disk, the add is a no-op. A stale entry
            // is removed first so that the Add below does not throw on a duplicate key.
            if (PackageCache.TryGetValue(dduPackageIdentification, out var outputFileName))
            {
                if (File.Exists(GetFilePath(dduPackageIdentification.PackageCategory, outputFileName)))
                {
                    return;
                }
                PackageCache.Remove(dduPackageIdentification);
            }

            // The name depends only on the identification, so re-adding the same package produces
            // the same file name.
            outputFileName = GetDownloadedFileName(dduPackageIdentification);
            var fullFilePath = GetFilePath(dduPackageIdentification.PackageCategory, outputFileName);

            try
            {
                PackageCache.Add(dduPackageIdentification, outputFileName);

                Directory.CreateDirectory(Directory.GetParent(fullFilePath).FullName);
                using (var fileStream = new FileStream(fullFilePath, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    // Rewinds the source so a stream the caller has already read is copied from
                    // its start; this needs a seekable stream.
                    stream.Position = 0;
                    stream.CopyTo(fileStream);
                }

                if (!TryLoadMetadataFile(CacheType.Download, dduPackageIdentification.PackageCategory, out var document, out var documentPath))
                {
                    return;
                }

                // The element's attributes and text are exactly what PopulateCache reads back
                // through ToPackageIdentification and element.Value.
                var newDocumentElement = dduPackageIdentification.ToXElement(outputFileName);
                document.Add(newDocumentElement);
                document.Save(documentPath);
            }
            catch (Exception e)
            {
                Logger.LogError($"Error when saving in the local cache ${dduPackageIdentification}: {e.Message}");
                // Best-effort removal of a partially written archive; a failure here is only
                // logged.
                try
                {
                    File.Delete(fullFilePath);
                }
                catch (Exception ex)
                {
                    Logger.LogError($"Failed to remove cached file ${dduPackageIdentification}: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Resolves root/category/file. The root is the configured cache folder, or else the
        /// configuration data address plus ddu, with the current directory standing in for a
        /// missing address. Example: with no configuration and no address provider, the SpoNo
        /// download metadata resolves to ./ddu/SpoNo/Ddu.SpoNo.Download.xml.
        /// </summary>
        private string GetFilePath(PackageCategory packageCategory,
                                   string packageDataFileName)
        {
            var dataAddress = dduPackageCacheConfiguration?.CacheFolderPath
                              ?? Path.Combine(configurationAdressProvider?.ConfigurationDataAddress ?? ".", "ddu");

            var filePath = Path.Combine(dataAddress,
                                        $"{packageCategory}",
                                        packageDataFileName);
            return filePath;
        }

        /// <summary>
        /// Metadata sits beside the archives as Ddu.category.cacheType.xml. When the file is
        /// missing, callers get a new empty Packages root that they can add to and save to create
        /// the file. Malformed XML throws from XElement.Load.
        /// </summary>
        private bool TryLoadMetadataFile(CacheType cacheType, PackageCategory packageCategory, out XElement document, out string filePath)
        {
            document = null;
            filePath = string.Empty;

            filePath = GetFilePath(packageCategory, $"Ddu.{packageCategory}.{cacheType}.xml");
            if (!File.Exists(filePath))
            {
                document = new XElement("Packages");
                return true;
            }

            document = XElement.Load(filePath);
            return true;
        }

        /// <summary>
        /// Hashes the JSON serialization of the identification under its runtime type with SHA-256.
        /// Example: the 32-byte hash becomes 64 uppercase hex digits once BitConverter's dashes are
        /// removed, and the first 20 are kept.
        /// </summary>
        private string GetDownloadedFileName(DduPackageIdentification dduPackageIdentification, int fileNameLength = 20)
        {
            using (SHA256 hashAlgorithm = SHA256.Create())
            {
                //Serializes the whole object. Which means if we for some reason want to change a property of the package identification, this hashmap will be broken.
                var packageIdentificationAsJson = JsonSerializer.Serialize(dduPackageIdentification, dduPackageIdentification.GetType());
                var dataAsBytes = Encoding.UTF8.GetBytes(packageIdentificationAsJson);
                return BitConverter.ToString(hashAlgorithm.ComputeHash(dataAsBytes)).Replace("-", "").Substring(0, fileNameLength);
            }
        }

        /// <summary>
        /// Logs and returns false instead of throwing, so one undeletable file does not stop the
        /// cleanup loop.
        /// </summary>
        private bool DeleteFileSafely(string filePath)
        {
            try
            {
                File.Delete(filePath);
            }
            catch (Exception e)
            {
                Logger.LogError("Error deleting file "+filePath+": "+e.Message);
                return false;
            }

            return true;
        }
    }
}
