using Syrora.MpConfig.Core;
using System.Text.Json;
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System.Text.Json.Nodes;

namespace Syrora.MpConfig.PackageUpdates;
/// <summary>
/// DduPackageCache
/// </summary>
internal class DduPackageCache : IDduPackageCache
{
    private readonly IConfigurationDataAddressProvider configurationAdressProvider;

    private readonly IDduPackageCacheConfiguration dduPackageCacheConfiguration;

    private readonly ILoggerFactory? loggerFactory;
    private ILogger? logger;
    private ILogger Logger => logger ??= loggerFactory?.CreateLogger<DduPackageCache>() ?? NullLogger<DduPackageCache>.Instance;

    public bool IsCachingEnabled => dduPackageCacheConfiguration?.IsCachingEnabled ?? false;

    /// <summary>
    /// A dictionary of software package identifications (keys) and 
    /// corresponding file names (values). The file names represents package 
    /// data files on the hard drive.
    /// </summary>
    private IDictionary<DduPackageIdentification, string>? packageCache = null;
    /// <summary>
    /// Loaded lazily on first use and rebuilt after ClearLocalCache resets the field to null.
    /// </summary>
    private IDictionary<DduPackageIdentification, string> PackageCache
    {
        get
        {
            if (packageCache == null)
            {
                packageCache = PopulateCache();
            }

            // With caching disabled this can be null, so callers check IsCachingEnabled before
            // touching it.
            return packageCache!;
        }
    }

    /// <summary>
    /// Method for populating the update package cache. It examines both the 
    /// metadata files on the hard drive.
    /// </summary>
    private Dictionary<DduPackageIdentification, string>? PopulateCache()
    {
        if (!IsCachingEnabled)
        {
            return null;
        }
        // Both the Download and Installed metadata of every category feed one dictionary, so an
        // installed package is found even after the download list is cleared.
        var cache = new Dictionary<DduPackageIdentification, string>();
        var categories = Enum.GetValues(typeof(PackageCategory));

        foreach (PackageCategory category in categories)
        {
            var cacheTypes = new[] { CacheType.Download, CacheType.Installed };
            foreach (var cacheType in cacheTypes)
            {
                if (TryLoadMetadataFile(cacheType, category, out var metadataFile, out var metadataFilePath))
                {
                    PopulateInnerCache(cache, category, cacheType, metadataFile!, metadataFilePath);
                }
            }
        }

        return cache;
    }

    /// <summary>
    /// Method for populating the update package cache. It examines both the
    /// specified metadata file on the hard drive.
    /// </summary>
    /// <param name="cache">Cache.</param>
    /// <param name="packageCategory">Package category.</param>
    /// <param name="cacheType">Metadata file type (local cache/installed DDU).</param>
    private void PopulateInnerCache(Dictionary<DduPackageIdentification, string> cache,
        PackageCategory packageCategory,
        CacheType cacheType,
        XElement metadataFile,
        string metadataFilePath)
    {
        var hasChanges = false;
        // The list is copied first because entries are removed from the element while iterating.
        foreach (var packageElement in metadataFile.Elements("Package").ToList())
        {
            var fileName = packageElement.Value;
            var filePath = GetFilePath(packageCategory, fileName);
            // Entries whose file no longer exists are dropped from the metadata instead of being
            // cached.
            if (!File.Exists(filePath))
            {
                packageElement.Remove();
                hasChanges = true;
                continue;
            }

            var packageIdentification = packageElement.ToPackageIdentification(packageCategory);
            // When both metadata files list the same package, the Download entry wins because it
            // is read first.
            if (!cache.TryGetValue(packageIdentification, out _))
            {
                cache.Add(packageIdentification, fileName);
            }
        }

        // Only the Download metadata is rewritten; pruned Installed entries stay on disk.
        if (hasChanges && cacheType == CacheType.Download)
        {
            metadataFile.Save(metadataFilePath);
        }

    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DduPackageCache"/> class.
    /// </summary>
    /// <param name="configurationAdressProvider"></param>
    public DduPackageCache(
        IConfigurationDataAddressProvider configurationAdressProvider, 
        IDduPackageCacheConfiguration dduPackageCacheConfiguration,
        ILoggerFactory loggerFactory)
    {
        this.configurationAdressProvider = configurationAdressProvider;
        this.dduPackageCacheConfiguration = dduPackageCacheConfiguration;
        this.loggerFactory = loggerFactory;
    }

    /// <summary>
    /// Queries the cache for compatible software packages. A compatible software package
    /// always has the same major update package version number as the current
    /// loudspeaker. The results might contain several compatible candidates.
    /// </summary>
    /// <param name="packageCategory">Package category.</param>
    /// <param name="signingKeyId">Signing key id.</param>
    /// <param name="currentPackageVersion">The update package number.</param>
    /// <returns>An array of compatible DDU package identifications.</returns>
    public DduPackageIdentification[] QueryCompatiblePackages(
        PackageCategory packageCategory,
        byte signingKeyId,
        Version currentPackageVersion)
    {
        if (!IsCachingEnabled)
        {
            return Array.Empty<DduPackageIdentification>();
        }
        ArgumentNullException.ThrowIfNull(currentPackageVersion);
        // Returns at most one package, the newest, for each language and speaker type with the
        // same major version and signing key.
        var packages = DduPackageCategoryHelper.GetLatestPackage(packageCategory, signingKeyId, currentPackageVersion, PackageCache.Keys);

        return packages;
    }

    /// <summary>
    /// Queries the cache for software packages that exactly match the specified
    /// search criteria: the major update package version number and speaker/loudspeaker
    /// type must be the same. It is expected that result set contains only one
    /// package, or none, at all.
    /// </summary>
    /// <param name="currentPackage">Matching criteria/filter.</param>
    /// <returns>The specified DDU package, if located in the cache. Otherwise null.</returns>
    public DduPackageIdentification? QuerySpecificPackage(DduPackageIdentification currentPackage)
    {
        if (!IsCachingEnabled)
        {
            return null;
        }
        ArgumentNullException.ThrowIfNull(currentPackage);

        var packages = QueryCompatiblePackages(currentPackage.PackageCategory, currentPackage.SigningKeyId, currentPackage.PackageVersion);

        // Narrows the compatible set to the requested language and speaker type, picking the
        // highest version.
        var package = DduPackageCategoryHelper.GetLatestPackage(currentPackage, packages);

        return package;
    }

    /// <summary>
    /// Metohd which tries to fetch a local update package from the cache.
    /// </summary>
    /// <param name="wantedPackage"></param>
    /// <param name="updatePackageJson"></param>
    /// <returns>
    /// If the specified update package can be located
    /// in the local cache, the update package; otherwise null.
    /// </returns>
    public bool TryGetPackage(DduPackageIdentification wantedPackage, out string updatePackageJson)
    {
        updatePackageJson = null!;
        if (!IsCachingEnabled)
        {
            return false;
        }
        ArgumentNullException.ThrowIfNull(wantedPackage);

        if (!PackageCache.TryGetValue(wantedPackage, out var packageDataFileName))
        {
            return false;
        }

        try
        {
            var category = wantedPackage.PackageCategory;
            var filePath = GetFilePath(category, packageDataFileName);

            // Any failure to open the archive or find the JSON entry is logged and reported as
            // false.
            updatePackageJson = DduPackageCategoryHelper.ExtractPackage(category, filePath);

            return true;
        }
        catch (Exception ex)
        {
            Logger.LogError($"An error occured while deserializing the package JSON: {ex.Message}");
        }

        return false;
    }

    /// <summary>
    /// Metohd which clears the cache (removes all files and also the 
    /// metadata file). This metohd is normally used when user logs
    /// out from application.
    /// </summary>
    public void ClearLocalCache()
    {
        if (!IsCachingEnabled)
        {
            return;
        }
        foreach (PackageCategory category in Enum.GetValues(typeof(PackageCategory)))
        {
            if (!TryLoadMetadataFile(CacheType.Download, category, out var downloadFile, out var downloadFilePath))
            {
                continue;
            }
            //Stop a while right here. The cache contains the list of DDUs to certain speaker. 
            //However, some of the items in the cache might be currently installed DDUs. Such item should
            //not be deleted. Fetch all filenames that are installed in speaker and only
            //delete those that are not installed:
            IEnumerable<string> filesInstalledInSpeaker;
            // Installed packages share the cache folder, so their files must survive clearing.
            if (TryLoadMetadataFile(CacheType.Installed, category, out var installedFile, out _))
            {
                filesInstalledInSpeaker = installedFile!.Elements("Package").Select(e => e.Value);
            }
            else
            {
                filesInstalledInSpeaker = Enumerable.Empty<string>();
            }

            var filesInCache = downloadFile!.Elements("Package").Select(e => e.Value);
            foreach (var fileName in filesInCache)
            {
                var filePath = GetFilePath(category, fileName);
                if (filesInstalledInSpeaker.Contains(fileName) || !File.Exists(filePath))
                {
                    continue;
                }

                DeleteFileSafely(filePath);
            }

            // The Download metadata is deleted even if some package files could not be deleted.
            DeleteFileSafely(downloadFilePath);
        }

        packageCache = null;
    }

    /// <summary>
    /// Adds the specified update package into the local cache.
    /// </summary>
    /// <param name="dduPackageIdentification"></param>
    /// <param name="stream">The update package to be cached.</param>
    public void AddPackage(DduPackageIdentification dduPackageIdentification, Stream stream)
    {
        if(!IsCachingEnabled)
        {
            return;
        }
        ArgumentNullException.ThrowIfNull(dduPackageIdentification);
        ArgumentNullException.ThrowIfNull(stream);
       
        string? filename;
        if (PackageCache.TryGetValue(dduPackageIdentification, out filename))
        {
            var filePath = GetFilePath(dduPackageIdentification.PackageCategory, filename);
            // A package already recorded and present on disk is not written again.
            if (File.Exists(filePath)) //the package already exists, we are done here.
            {
                return;
            }
            else
            {
                //package does not exist? Remove from cache then.
                PackageCache.Remove(dduPackageIdentification);
            }
        }

        filename = GetDownloadedFileName(dduPackageIdentification);
        var filepath = GetFilePath(dduPackageIdentification.PackageCategory, filename);

        try
        {
            //If the package is not stored in the cache, let's add it there:
            PackageCache.Add(dduPackageIdentification, filename);


            // If the file path does not exist, create the directory
            // (including any missing parent directories):
            Directory.CreateDirectory(Directory.GetParent(filepath)!.FullName);

            //The next step is to write the update package to the file system:            
            using (var outStream = new FileStream(filepath, FileMode.OpenOrCreate, FileAccess.Write))
            {
                // Rewinds the source so an already read stream is copied in full; the stream must
                // be seekable.
                stream.Position = 0;
                stream.CopyTo(outStream);
            }

            //When the package file has been succesfully written to the file system,
            //we will update the metadata file with the details of the
            //file (what product we are dealing with and what file does/will
            //represent this package):
            if (!TryLoadMetadataFile(CacheType.Download, dduPackageIdentification.PackageCategory, 
                out var document, out var metadataFilePath))
            {
                return;
            }

            var package = dduPackageIdentification.ToXElement(filename);


            //Let's append the new package into the document:
            document!.Add(package);

            //And record the chances to the XML file at the file system:
            document.Save(metadataFilePath);
        }
        catch(Exception ex)
        {
            Logger.LogError($"Error when saving in the local cache ${dduPackageIdentification}: {ex.Message}");
            //Save failed, remove the cached file
            try
            {
                File.Delete(filepath);
            }
            catch(Exception e)
            {
                Logger.LogError($"Failed to remove cached file ${dduPackageIdentification}: {e.Message}");
            }
        }
    }

    /// <summary>
    /// Gets the file path.
    /// </summary>
    /// <returns>The file path.</returns>
    private string GetFilePath(PackageCategory packageCategory, string packageDataFileName)
    {
        // Falls back to a "ddu" folder under the configuration data address, or the current
        // directory.
        var cachePath = dduPackageCacheConfiguration?.CacheFolderPath ?? 
            Path.Combine(configurationAdressProvider?.ConfigurationDataAddress ?? @".", "ddu");
        // Each category has its own subfolder, and metadata files live beside the package files.
        return Path.Combine(cachePath, $"{packageCategory}", packageDataFileName);
    }

    /// <summary>
    /// Method for loading the metadata document. It contains the
    /// descriptions of the packages stored in the cache. If
    /// the document does not exist, a new document will be
    /// created.
    /// </summary>
    /// <param name="cacheType">Metadata file type (local cache/installed DDU).</param>
    /// <param name="document">The metadata document.</param>
    /// <param name="filePath">Full path to the XML file.</param>
    /// <returns>True if the method succeeds; otherwise false.</returns>
    private bool TryLoadMetadataFile(CacheType cacheType, PackageCategory packageCategory, out XElement? document, out string filePath)
    {
        document = null;
        filePath = string.Empty;
        //Create the full path name of the document:
        filePath = GetFilePath(packageCategory, $"Ddu.{packageCategory}.{cacheType.ToString()}.xml");

        //If the metadata file does not exist, let's create an 
        //empty document and let's return true
        //(no existing file is not an error):
        if (!File.Exists(filePath))
        {
            document = new XElement("Packages");
            return true;
        }

        // A corrupt XML file throws here instead of returning false.
        document = XElement.Load(filePath);
        return true;
    }

    /// <summary>
    /// Gets the cache file name of the update package. It is derived from
    /// a hash of the package identification.
    /// </summary>
    private static string GetDownloadedFileName(DduPackageIdentification dduPackageIdentification, int fileNameLength = 20)
    {
        // In the earliest approaches, the update package version number (e.g.,
        // 1.0.0.13) was used as a file name for the update package. Rethinking
        // the approach, the update package id never was a good idea as it was only
        // unique within UpdatePackage-bodies only. Therefore it was replaced
        // by text "updatePackage" as the file name denoted the package (body)
        // type, not any particular package. Now believing that providing hash
        // codes as file name and package version as metadata (the hash code is used
        // within the filename rather than sharing the hash code as a package
        // identifier, originally) might be a proper mechanism.

        var hashCode = BitConverter.ToString(
            System.Security.Cryptography.SHA256.HashData(
                System.Text.Encoding.UTF8.GetBytes(
                    JsonSerializer.Serialize(dduPackageIdentification, dduPackageIdentification.GetType(), (JsonSerializerOptions?)null))))
            .Replace("-", string.Empty);
        // Keeps the first 20 hex characters of the SHA-256, so the name is stable for the same
        // identification.
        return hashCode.Substring(0, fileNameLength);
    }

    private bool DeleteFileSafely(string filePath)
    {
        try
        {
            File.Delete(filePath);
        }
        catch (Exception ex)
        {
            Logger.LogError($"Error deleting file {filePath}: {ex.Message}");
            return false;
        }
        return true;
    }
}
