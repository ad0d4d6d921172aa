/*
 * Answers device data update package queries: it checks connectivity, fetches the
 * identification-to-URL map for a category and signing key from the remote provider, and falls
 * back to the persistent package cache when offline or when the fetch fails and caching is
 * enabled. The remote map is held in a private MemoryCache keyed by category and signing key for
 * one hour, so query and download calls for the same key share one remote call. Downloads look in
 * the package cache first, then resolve the URL from the map, query PCS, store the stream and
 * extract the package text. The memory cache belongs to the instance and is released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpConfig.Composition;
using Syrora.MpConfig.Core;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Syrora.MpConfig.PackageUpdates;

/// <summary>
///     Provider responsible of all Device Data Updates package features (Contacting PCS and fetching data, caching,
///     etc).
/// </summary>
[Export(typeof(IDeviceDataUpdatePackageProvider), IsSingleton = true)]
public class DeviceDataUpdatePackageProvider : IDeviceDataUpdatePackageProvider, IDisposable
{
    private readonly IRemotePackageProvider remotePackageProvider;
    private readonly IPcsQueryProvider pcsQueryProvider;
    private readonly IDduPackageCache dduPackageCache;
    private readonly IConnectionChecker connectionChecker;
    private readonly ILoggerFactory loggerFactory;
    private ILogger logger;
    private bool disposedValue;
    /// <summary>
    /// The logger is created on first use; when no factory was imported (it is optional), the null
    /// logger is used, so logging calls need no null check.
    /// </summary>
    private ILogger Logger => (logger ??= loggerFactory?.CreateLogger<DeviceDataUpdatePackageProvider>()) ?? NullLogger<DeviceDataUpdatePackageProvider>.Instance;
    /// <summary>
    /// In-process cache, separate from dduPackageCache, holding remote identification dictionaries
    /// under "category_signingKey" keys; it is disposed with this instance.
    /// </summary>
    private readonly MemoryCache memoryCache = new(new MemoryCacheOptions());

    /// <summary>
    ///     Initializes a new instance of the <see cref="DeviceDataUpdatePackageProvider" /> class.
    /// </summary>
    /// <param name="remotePackageProvider">Remote package provider, responsible for fetching data remotely.</param>
    /// <param name="pcsQueryProvider">Service to retrieve PCS data</param>
    /// <param name="dduPackageCache">Handle caching and retrieving data from cache.</param>
    /// <param name="connectionChecker">Check if PCS is reachable, if not then no internet connection.</param>
    /// <param name="loggerFactory">Logger factory for creating logger.</param>
    [ImportingConstructor]
    public DeviceDataUpdatePackageProvider(IRemotePackageProvider remotePackageProvider, IPcsQueryProvider pcsQueryProvider,
        IDduPackageCache dduPackageCache, IConnectionChecker connectionChecker,
        [Instance(IsOptional = true)] ILoggerFactory loggerFactory)
    {
        this.remotePackageProvider = remotePackageProvider;
        this.pcsQueryProvider = pcsQueryProvider;
        this.dduPackageCache = dduPackageCache;
        this.connectionChecker = connectionChecker;
        this.loggerFactory = loggerFactory;
    }

    /// <inheritdoc cref="IDeviceDataUpdatePackageProvider.QueryCompatiblePackagesAsync" />
    public async Task<FetchDataResult<DduPackageIdentification[]>> QueryCompatiblePackagesAsync(PackageCategory packageCategory, byte signingKeyId,
        Version currentPackageVersion)
    {
        // Argument errors are returned as a failed result rather than thrown, like every other
        // failure this class reports.
        if (currentPackageVersion == null)
        {
            return new FetchDataResult<DduPackageIdentification[]>
            {
                Data = Array.Empty<DduPackageIdentification>(),
                Result = Result.Failed,
                Exception = new ArgumentNullException(nameof(currentPackageVersion))
            };
        }

        var hasConnection = await connectionChecker.HasConnection().ConfigureAwait(false);

        // The default result assumes no connection and is replaced only when the check succeeds,
        // so the offline case flows into the same cache fallback as a failed fetch.
        var fetchDataResult = new FetchDataResult<DduPackageIdentification[]>()
        {
            Data = Array.Empty<DduPackageIdentification>(),
            Result = Result.NoInternetConnection,
            ErrorMessage = "No internet connection"
        };

        if (hasConnection)
        {
            fetchDataResult = await GetAllPackageIdentifications(packageCategory, signingKeyId).ConfigureAwait(false);
        }

        // Any non-success status, including the offline default, falls back to the persistent
        // cache when caching is enabled; that branch reports Success whatever the cache returns.
        if (fetchDataResult.Result != Result.Success)
        {
            if (dduPackageCache.IsCachingEnabled)
            {
                var localCacheDdus = dduPackageCache.QueryCompatiblePackages(packageCategory, signingKeyId, currentPackageVersion);
                return new FetchDataResult<DduPackageIdentification[]>() { Data = localCacheDdus, Result = Result.Success };
            }

            // With caching disabled the original failure is returned unchanged, including the "No
            // internet connection" default.
            return fetchDataResult;
        }

        // The remote list holds every package for the category and signing key; GetLatestPackage
        // narrows it against currentPackageVersion only at this point.
        return new FetchDataResult<DduPackageIdentification[]>()
        { Data = DduPackageCategoryHelper.GetLatestPackage(packageCategory, currentPackageVersion, fetchDataResult.Data), Result = Result.Success };
    }

    /// <inheritdoc cref="IDeviceDataUpdatePackageProvider.QuerySpecificPackageAsync" />
    public async Task<FetchDataResult<DduPackageIdentification>> QuerySpecificPackageAsync(DduPackageIdentification currentPackage)
    {
        if (currentPackage == null)
        {
            return new FetchDataResult<DduPackageIdentification>
            {
                Result = Result.Failed,
                Exception = new ArgumentNullException(nameof(currentPackage))
            };
        }

        var hasConnection = await connectionChecker.HasConnection().ConfigureAwait(false);

        // Stays null when offline; the null-conditional checks below treat null as non-success, so
        // the offline path reaches the same fallback.
        FetchDataResult<DduPackageIdentification[]> fetchDataResult = null;

        if (hasConnection)
        {
            fetchDataResult = await GetDduPackageIdentifications(currentPackage).ConfigureAwait(false);
        }

        if (fetchDataResult?.Result != Result.Success)
        {
            if (dduPackageCache.IsCachingEnabled)
            {
                var localCachePackage = dduPackageCache.QuerySpecificPackage(currentPackage);
                return new FetchDataResult<DduPackageIdentification>
                {
                    Data = localCachePackage,
                    Result = Result.Success
                };
            }

            // With caching disabled, a failed fetch keeps its status and error details but drops
            // its data; when offline, fetchDataResult is null and an explicit NoInternetConnection
            // result is built instead.
            return fetchDataResult?.With<DduPackageIdentification>(null) ?? new FetchDataResult<DduPackageIdentification>
            { Result = Result.NoInternetConnection, ErrorMessage = "No internet connection" };
        }

        // Selects, from all packages sharing currentPackage's category and signing key, the one
        // GetLatestPackage picks for currentPackage.
        var package = DduPackageCategoryHelper.GetLatestPackage(currentPackage, fetchDataResult.Data);
        return new FetchDataResult<DduPackageIdentification>() { Data = package, Result = Result.Success };
    }

    /// <inheritdoc cref="IDeviceDataUpdatePackageProvider.DownloadPackageAsync" />
    public async Task<FetchDataResult<string>> DownloadPackageAsync(DduPackageIdentification wantedPackage)
    {
        if (wantedPackage == null)
        {
            return new FetchDataResult<string>
            {
                Data = string.Empty,
                Result = Result.Failed,
                Exception = new ArgumentNullException(nameof(wantedPackage))
            };
        }

        // The persistent cache is consulted before any connection check, so a package stored
        // earlier is returned even when offline.
        if (dduPackageCache.TryGetPackage(wantedPackage, out string localPackage))
        {
            return new FetchDataResult<string>
            {
                Data = localPackage,
                Result = Result.Success
            };
        }

        var hasConnection = await connectionChecker.HasConnection().ConfigureAwait(false);

        if (!hasConnection)
        {
            return new FetchDataResult<string>
            {
                Data = string.Empty,
                Result = Result.NoInternetConnection,
                ErrorMessage = "No internet connection"
            };
        }

        // The download URL comes from the cached identification-to-URL map; a package absent from
        // that map yields NoMatchFound and the download stops here.
        var packageUrlResult = await GetPackageUrl(wantedPackage).ConfigureAwait(false);

        if (packageUrlResult.Result != Result.Success)
        {
            return packageUrlResult.With<string>(null);
        }
        // The URL is queried as a Ddu request; a non-success PCS status is converted by Into,
        // which keeps the HTTP status, message and exception and sets the data to null.
        var queryResult = await pcsQueryProvider.QueryPcs(new Uri(packageUrlResult.Data), RequestType.Ddu).ConfigureAwait(false);

        if (queryResult.Result != PcsResult.Success)
        {
            return queryResult.Into<System.IO.Stream, string>(null);
        }

        try
        {
            // AddPackage runs before ExtractPackage, so the stream is handed to the cache first;
            // an exception from either call ends in the catch below.
            dduPackageCache.AddPackage(wantedPackage, queryResult.Data);
            return new()
            {
                Data = DduPackageCategoryHelper.ExtractPackage(wantedPackage.PackageCategory, queryResult.Data),
                Result = Result.Success,
            };
        }
        catch (Exception ex)
        {
            // Only the fixed message is logged; the exception itself is returned in the result for
            // the caller to inspect.
            string errorMessage = "An error occured while deserializing the package JSON";
            Logger.LogError(errorMessage);
            return new FetchDataResult<string>
            {
                Data = null,
                Result = Result.Failed,
                Exception = ex,
                ErrorMessage = errorMessage,
            };
        }
    }

    /// <inheritdoc cref="IDeviceDataUpdatePackageProvider.ClearLocalCacheAsync" />
    public async Task ClearLocalCacheAsync()
    {
        Logger.LogInformation("ClearLocalCacheAsync: Call.");
        dduPackageCache.ClearLocalCache();
        // The work is synchronous; awaiting a completed task only satisfies the async signature.
        await Task.CompletedTask.ConfigureAwait(false);
    }

    private async Task<FetchDataResult<IDictionary<DduPackageIdentification, string>>> GetDictionaryPackageIdentifications(DduPackageIdentification dduPackageIdentification)
    {
        return await GetDictionaryPackageIdentifications(dduPackageIdentification.PackageCategory, dduPackageIdentification.SigningKeyId).ConfigureAwait(false);
    }

    private async Task<FetchDataResult<IDictionary<DduPackageIdentification, string>>> GetDictionaryPackageIdentifications(PackageCategory packageCategory, byte signingKey)
    {
        // The key combines the category's formatted enum value and the numeric signing key, so for
        // example signing key 7 gives a key ending in "_7"; the same category with another key
        // gets its own entry.
        string dduPackagekey = $"{packageCategory}_{signingKey}";

        if (memoryCache.TryGetValue(dduPackagekey, out object cachedData))
        {
            return new FetchDataResult<IDictionary<DduPackageIdentification, string>>
            {
                Data = cachedData as Dictionary<DduPackageIdentification, string>,
                Result = Result.Success,
            };
        }

        var fetchDataResult = await remotePackageProvider.GetAllDduPackageIdentifications(packageCategory, signingKey).ConfigureAwait(false);

        // Failures are not stored, so the next call for this key retries the remote provider.
        if (fetchDataResult.Result != Result.Success)
        {
            return fetchDataResult;
        }

        // A successful map expires one hour after insertion, however often it is read in between.
        memoryCache.Set(dduPackagekey, fetchDataResult.Data, new MemoryCacheEntryOptions().SetAbsoluteExpiration(TimeSpan.FromHours(1)));

        return fetchDataResult;
    }

    private async Task<FetchDataResult<DduPackageIdentification[]>> GetDduPackageIdentifications(DduPackageIdentification dduPackageIdentification)
    {
        return await GetAllPackageIdentifications(dduPackageIdentification.PackageCategory, dduPackageIdentification.SigningKeyId).ConfigureAwait(false);
    }

    private async Task<FetchDataResult<DduPackageIdentification[]>> GetAllPackageIdentifications(PackageCategory packageCategory, byte signingKey)
    {
        var result = await GetDictionaryPackageIdentifications(packageCategory, signingKey).ConfigureAwait(false);
        // Only the identifications (the map keys) are exposed here; the URLs stay in the map for
        // GetPackageUrl. With carries over the status and error fields of the dictionary result.
        return result.With(result.Data.Keys.ToArray());
    }

    private async Task<FetchDataResult<string>> GetPackageUrl(DduPackageIdentification wantedPackage)
    {
        var result = await GetDictionaryPackageIdentifications(wantedPackage).ConfigureAwait(false);

        if (result.Result != Result.Success)
        {
            return result.With(string.Empty);
        }

        // The lookup uses DduPackageIdentification as the dictionary key, so the wanted package
        // must compare equal to a remote entry under that type's equality.
        if (!result.Data.TryGetValue(wantedPackage, out var packageUrl))
        {
            return new FetchDataResult<string>()
            {
                Data = string.Empty,
                Result = Result.NoMatchFound,
            };
        }

        return new FetchDataResult<string>()
        {
            Data = packageUrl,
            Result = Result.Success,
        };
    }

    /// <summary>
    /// Disposes memory cache.
    /// </summary>
    /// <param name="disposing">Whether is disposing.</param>
    protected virtual void Dispose(bool disposing)
    {
        // The flag turns repeated Dispose calls into no-ops.
        if (!disposedValue)
        {
            if (disposing)
            {
                memoryCache.Dispose();
            }

            disposedValue = true;
        }
    }

    /// <summary>
    /// Implement the IDisposable memory cache.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        // The class declares no finalizer, but a derived type overriding Dispose(bool) may add
        // one, which this call then suppresses.
        GC.SuppressFinalize(this);
    }
}
