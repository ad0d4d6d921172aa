/*
 * Provides synchronous document, collection, binary and existence lookups on top of asynchronous
 * PCS providers. Each id is routed by the part before its first dot. Four fixed ids go to
 * dedicated document methods, named prefixes go to their own provider, and anything else is
 * treated as a release package artifact. Documents, collections and binaries are memoized under an
 * "id.version" key in one size-limited MemoryCache of Lazy tasks, and faulted tasks count as
 * uncached so the next call retries. Public methods block on the asynchronous work with
 * Task.Run(...).GetAwaiter().GetResult().
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Syrora.MpConfig.Core;
public sealed class PcsDataAccessorReader : IConfigurationDataAccessorReader, IDisposable
{
    private readonly IPcsReleasePackageProvider pcsReleasePackageProvider;
    private readonly IPcsHiidProvider pcsHiidProvider;
    private readonly IPcsUtlServiceContractsProvider pcsUtlServiceContractsProvider;
    private readonly IPcsFsvmProvider pcsFsvmProvider;
    private readonly IPcsStyleRelationsProvider pcsStyleRelationsProvider;
    private readonly IPcsBrandingRestrictionsProvider pcsBrandingRestrictionsProvider;
    private readonly IPcsFsPlatformConstantsProvider pcsFsPlatformConstantsProvider;
    private readonly ILoggerFactory loggerFactory;
    private ILogger logger;
    private ILogger Logger
    {
        get
        {
            return logger ??= loggerFactory?.CreateLogger<PcsDataAccessorReader>() ?? new NullLogger<PcsDataAccessorReader>();
        }
    }
    private bool disposedValue;
    /// <summary>
    /// Each entry is set with size 1, so the limit allows about 100 cached keys.
    /// </summary>
    private readonly MemoryCache memorycache = new(new MemoryCacheOptions { SizeLimit = 100 });

    public PcsDataAccessorReader(IPcsReleasePackageProvider pcsReleasePackageProvider,
                                 IPcsHiidProvider pcsHiidProvider,
                                 IPcsUtlServiceContractsProvider pcsUtlServiceContractsProvider,
                                 IPcsFsvmProvider pcsFsvmProvider,
                                 IPcsStyleRelationsProvider pcsStyleRelationsProvider,
                                 IPcsBrandingRestrictionsProvider pcsBrandingRestrictionsProvider,
                                 IPcsFsPlatformConstantsProvider pcsFsPlatformConstantsProvider,
                                 ILoggerFactory loggerFactory)
    {
        this.pcsReleasePackageProvider = pcsReleasePackageProvider;
        this.pcsHiidProvider = pcsHiidProvider;
        this.pcsUtlServiceContractsProvider = pcsUtlServiceContractsProvider;
        this.pcsFsvmProvider = pcsFsvmProvider;
        this.pcsStyleRelationsProvider = pcsStyleRelationsProvider;
        this.pcsBrandingRestrictionsProvider = pcsBrandingRestrictionsProvider;
        this.pcsFsPlatformConstantsProvider = pcsFsPlatformConstantsProvider;
        this.loggerFactory = loggerFactory;
    }

    public XElement RetrieveDocument(string documentId)
    {
        // A null version becomes empty text in the cache key, so "X.Y" is cached under "X.Y.".
        return RetrieveDocument(documentId, null);
    }

    public XElement RetrieveDocument(string documentId, Version version)
    {
        // Task.Run moves the asynchronous work off the caller's context before blocking. GetResult
        // rethrows the ArgumentException for a null document as-is, not wrapped in an
        // AggregateException.
        return Task.Run(async () => (await this.GetDocumentFromPcs(documentId, version).ConfigureAwait(false))
                                     ?? throw new ArgumentException($"Unable to find document: {documentId}, version: {version}"))
                   .GetAwaiter().GetResult();
    }

    private async Task<XElement> GetDocumentFromPcs(string documentId, Version version)
    {
        async Task<XElement> Fn()
        {
            // These four ids are served by dedicated provider methods that take no version
            // argument.
            switch (documentId)
            {
                // Documents from Release package document
                case "HearingSystemConfiguration.FullPortfolio":
                    return await pcsReleasePackageProvider.GetFullPortfolioDocument().ConfigureAwait(false);
                case "HearingSystemConfiguration.HardwareValues":
                    return await pcsReleasePackageProvider.GetHardwareValuesDocument().ConfigureAwait(false);
                case "Hiid.HiidInterfaceVersions":
                    return await pcsHiidProvider.GetHiidInterfaceVersions().ConfigureAwait(false);
                case "UtlServiceContracts.InstalledContracts":
                    return await pcsUtlServiceContractsProvider.GetInstalledUtlServiceContracts().ConfigureAwait(false);
                // Plain document with no carrier
                default:
                    // A null stream gives a null result, which completes without faulting and
                    // stays cached, so later calls return null without fetching again.
                    using (var data = await GetArtifactFromPcsAsync(documentId, version).ConfigureAwait(false))
                    {
                        if (data == null)
                        {
                            return null;
                        }

                        using var reader = new StreamReader(data);
                        // Invalid XML makes XElement.Parse throw, which faults the task, so the
                        // cache entry is retried on the next request.
                        return XElement.Parse(await reader.ReadToEndAsync().ConfigureAwait(false));
                    }
            }
        }

        // For example, "StyleRelations.Main" with version 2.1 is cached as
        // "StyleRelations.Main.2.1".
        return await Cached($"{documentId}.{version}", Fn).ConfigureAwait(false);
    }

    private async Task<Stream> GetArtifactFromPcsAsync(string artifactId, Version version)
    {
        // Element 0 of SplitAtFirstDot selects the provider, and element 1 is passed on as the
        // name within it.
        var parts = artifactId.SplitAtFirstDot();

        // FSVM and BrandingRestrictions receive the whole id. StyleRelations gets no version, and
        // FSPlatformConstants gets only the version.
        return parts[0] switch
        {
            "Hiid" => await pcsHiidProvider.GetHiidArtifactAsync(version, parts[1]).ConfigureAwait(false),
            "UtlServiceContracts" => await pcsUtlServiceContractsProvider.GetUtlServiceContractAsync(parts[1], version).ConfigureAwait(false),
            "FSVM" => await pcsFsvmProvider.GetFsvmArtifactAsync(artifactId).ConfigureAwait(false),
            "StyleRelations" => await pcsStyleRelationsProvider.GetStyleRelationsArtifactAsync(parts[1]).ConfigureAwait(false),
            "BrandingRestrictions" => await pcsBrandingRestrictionsProvider.GetBrandingRestrictionsArtifactAsync(artifactId).ConfigureAwait(false),
            "FSPlatformConstants" => await pcsFsPlatformConstantsProvider.GetFsPlatformConstantsArtifactAsync(version).ConfigureAwait(false),
            // ReleasePackage - normal scenario
            _ => await pcsReleasePackageProvider.GetArtifactFromReleasePackageAsync(parts[0], version, parts[1]).ConfigureAwait(false),
        };
    }

    public XElement[] RetrieveDocumentCollection(string collectionId)
    {
        return RetrieveDocumentCollection(collectionId, null);
    }

    public XElement[] RetrieveDocumentCollection(string collectionId, Version version)
    {
        async Task<XElement[]> Fn()
        {
            try
            {
                // The collection artifact is read as a zip archive in which every entry must be an
                // XML document.
                using var data = await GetArtifactFromPcsAsync(collectionId, version).ConfigureAwait(false);
                using var archive = new ZipArchive(data);
                // ToArray loads every entry before the using declarations dispose the archive and
                // the stream.
                return archive.Entries.Select(entry => XElement.Load(entry.Open())).ToArray();
            }
            catch (Exception ex)
            {
                var msg = "Unable to parse ReleasePackageDocument Package: " + collectionId;
                this.Logger.LogError(msg, ex);
                throw new ArgumentException(msg, ex);
            }
        }

        // Documents, collections and binaries share one cache and one key format. The cached task
        // is cast to the requested result type, so an id and version should be requested as only
        // one kind.
        return Task.Run(async () => await Cached($"{collectionId}.{version}", Fn).ConfigureAwait(false)).GetAwaiter().GetResult();
    }

    public bool DocumentExists(string documentId, Version version)
    {
        // A cached, non-faulted task is reused. Otherwise GetDocumentFromPcs fetches the document
        // and caches it.
        var cachedExists = IsDocumentCached<XElement>($"{documentId}.{version}", out var cachedValue);
        var task = cachedExists ? cachedValue : GetDocumentFromPcs(documentId, version);

        // Only a non-null document counts as existing. A fetch or parse failure is thrown here
        // instead of producing false.
        return Task.Run(async () => await task.ConfigureAwait(false)).GetAwaiter().GetResult() != null;
    }

    public bool PackageExists(string packageName, string packageCategory, Version version)
    {
        // A non-empty packageCategory overrides the prefix of packageName. For example,
        // ("Hiid.Core", null, v) goes to the Hiid provider, and ("Hiid.Core", "FSVM", v) goes to
        // FSVM.
        async Task<bool> Fn() => (string.IsNullOrEmpty(packageCategory) ? packageName.SplitAtFirstDot()[0] : packageCategory) switch
        {
            "Hiid" => await pcsHiidProvider.PackageExists(version).ConfigureAwait(false),
            "UtlServiceContracts" => await pcsUtlServiceContractsProvider.PackageExists(packageName, version).ConfigureAwait(false),
            "FSVM" => await pcsFsvmProvider.PackageExists(packageName).ConfigureAwait(false),
            "StyleRelations" => await pcsStyleRelationsProvider.PackageExists().ConfigureAwait(false),
            "BrandingRestrictions" => await pcsBrandingRestrictionsProvider.PackageExists(packageName).ConfigureAwait(false),
            "FSPlatformConstants" => await pcsFsPlatformConstantsProvider.PackageExists().ConfigureAwait(false),
            // ReleasePackage
            _ => await pcsReleasePackageProvider.PackageExists(packageName, version).ConfigureAwait(false)
        };

        // Existence checks are not cached here; each call asks the provider again.
        return Task.Run(async () => await Fn().ConfigureAwait(false)).GetAwaiter().GetResult();
    }

    public byte[] RetrieveBinary(string binaryId)
    {
        return RetrieveBinary(binaryId, null);
    }

    public byte[] RetrieveBinary(string binaryId, Version version)
    {
        async Task<byte[]> Fn()
        {
            using var memoryStream = new MemoryStream();
            // A missing binary throws inside the task, which faults it and leaves the key
            // retryable instead of caching a failure.
            using var data = await GetArtifactFromPcsAsync(binaryId, version).ConfigureAwait(false) ?? throw new ArgumentException("Unable to find binary: " + binaryId);
            await data.CopyToAsync(memoryStream).ConfigureAwait(false);
            // The artifact is copied into memory in full, so the stream does not need to be
            // seekable.
            return memoryStream.ToArray();
        }

        return Task.Run(async () => await Cached($"{binaryId}.{version}", Fn).ConfigureAwait(false)).GetAwaiter().GetResult();
    }

    private bool IsDocumentCached<T>(string key, out Task<T> value)
    {
        // An entry whose task faulted is reported as absent, so Cached replaces it. A task that is
        // still running or was cancelled counts as cached.
        var ret = this.memorycache.TryGetValue(key, out Lazy<Task> result) && !result.Value.IsFaulted;
        // When nothing is cached, the out value is a completed task holding default(T).
        value = Task.FromResult<T>(default);
        if (ret)
        {
            value = (Task<T>)result.Value;
        }
        return ret;
    }

    private Task<T> Cached<T>(string key, Func<Task<T>> fn)
    {
        lock (memorycache)
        {
            if (!this.IsDocumentCached<T>(key, out var value))
            {
                // The Func<Task<T>> is stored as a Lazy<Task>, which is why readers cast the value
                // back to Task<T>.
                var lazyvalue = new Lazy<Task>(fn, LazyThreadSafetyMode.ExecutionAndPublication);
                memorycache.Set(key, lazyvalue, new MemoryCacheEntryOptions().SetSize(1));
                // Reading Value starts fn at once, while the lock is held only for its synchronous
                // part. Later callers share the resulting task instead of fetching again.
                value = (Task<T>)lazyvalue.Value;
            }

            return value;
        }
    }

    private void Dispose(bool disposing)
    {
        // The disposedValue flag makes repeated Dispose calls do nothing.
        if (!disposedValue)
        {
            if (disposing)
            {
                this.memorycache.Dispose();
            }

            disposedValue = true;
        }
    }

    public void Dispose()
    {
        // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
