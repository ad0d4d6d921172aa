/*
 * Base class for providers that fetch PCS artifacts. GetArtifactFromPcsAsync joins the configured
 * base URL with a relative path, sends a query through the query provider and deserializes the
 * JSON response into the requested type. It returns default, after logging a warning, when the
 * base URL is missing or the result is unsuccessful. GetPackageUrl searches a configuration JSON
 * document for a package by name and by version compared with MajorMinorEquals. Each answer is
 * memoized in a size-limited memory cache of Lazy values, and disposing the provider disposes that
 * cache.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
namespace Syrora.MpConfig.Core;
public abstract class PcsArtifactProvider : IDisposable
{
    private bool disposedValue;

    protected readonly IPcsConfigurationProvider pcsConfigurationProvider;
    protected readonly IPcsQueryProvider pcsQueryProvider;
    /// <summary>
    /// Cached gives each entry a size of 1, so this limit allows about 100 keys to be stored.
    /// </summary>
    private readonly MemoryCache memorycache = new(new MemoryCacheOptions { SizeLimit = 100 });

    public static string PcsConfigurationSchemaVersion { get => "1.0"; }

    private ILogger logger;
    /// <summary>
    /// The logger is created on first use, with a NullLogger used when no factory was supplied, so
    /// logging calls need no null checks.
    /// </summary>
    private ILogger Logger => logger ??= LoggerFactory?.CreateLogger<PcsArtifactProvider>() ?? new NullLogger<PcsArtifactProvider>();

    private ILoggerFactory LoggerFactory { get; }

    protected PcsArtifactProvider(IPcsConfigurationProvider pcsConfigurationProvider, IPcsQueryProvider pcsQueryProvider, ILoggerFactory loggerFactory)
    {
        this.pcsConfigurationProvider = pcsConfigurationProvider;
        this.pcsQueryProvider = pcsQueryProvider;
        LoggerFactory = loggerFactory;
    }

    protected async Task<T> GetArtifactFromPcsAsync<T>(string relativePath)
    {
        // The ?. operator turns a null BaseUrl into null text, so both a null URL and an empty URL
        // end here.
        if (string.IsNullOrEmpty(pcsConfigurationProvider.BaseUrl?.ToString()))
        {
            this.Logger.LogWarning("No PCS base URL provided");
            return default;
        }

        var uri = pcsConfigurationProvider.BaseUrl!.Combine(relativePath);
        var result = await pcsQueryProvider.QueryPcs(uri, RequestType.Query).ConfigureAwait(false);

        if (result.Result != PcsResult.Success)
        {
            this.Logger.LogWarning(result.ErrorMessage);
            return default;
        }

        // The response stream is deserialized directly into T; a JSON "null" body also yields
        // default.
        return await JsonSerializer.DeserializeAsync<T>(result.Data).ConfigureAwait(false);
    }

    protected Uri GetPackageUrl(JsonElement configurationDocument, string packageName, Version packageVersion)
    {
        // The check runs before the local function, because both the cache key and the version
        // comparison need a non-null version.
        ArgumentNullException.ThrowIfNull(packageVersion);

        Uri GetPackageUri()
        {
            // Takes the first "package" object whose name matches by ordinal comparison and whose
            // version matches by MajorMinorEquals. GetProperty throws if an entry lacks a
            // property, and Version.Parse throws on malformed version text.
            var package = configurationDocument.GetProperty("packages").EnumerateArray()
                .Select(p => p.GetProperty("package"))
                .FirstOrDefault(p => string.Equals(p.GetProperty("packageName").ToString(), packageName)
                && Version.Parse(p.GetProperty("packageVersion").ToString()).MajorMinorEquals(packageVersion));

            // When nothing matches, FirstOrDefault yields default(JsonElement), whose ValueKind is
            // Undefined.
            if (package.ValueKind == JsonValueKind.Undefined)
            {
                return null;
            }

            var packageUrl = package.GetProperty("packageUrl");

            // A relative or malformed packageUrl yields null instead of an exception.
            return Uri.TryCreate(packageUrl.ToString(), UriKind.Absolute, out var uri) ? uri : null;
        }

        // For example, "Core" with version 1.2 gives the key "Core.1.2". The key omits
        // configurationDocument, so a later call with another document but the same name and
        // version returns the first cached answer.
        var key = $"{packageName}.{packageVersion}";

        return this.Cached(key, () => GetPackageUri());
    }

    private T Cached<T>(string key, Func<T> fn)
    {
        // The lock is held while value.Value runs fn, so a slow lookup for one key blocks lookups
        // for every other key.
        lock (memorycache)
        {
            this.Logger.LogInformation(key + " : requesting");

            // The Lazy makes fn run at most once per stored entry, and null answers are cached
            // like any other.
            if (!memorycache.TryGetValue(key, out Lazy<T> value))
            {
                value = new Lazy<T>(fn, LazyThreadSafetyMode.ExecutionAndPublication);
                memorycache.Set(key, value, new MemoryCacheEntryOptions().SetSize(1));
            }

            return value.Value;
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        // The disposedValue flag makes repeated Dispose calls do nothing.
        if (!disposedValue)
        {
            if (disposing)
            {
                this.memorycache?.Dispose();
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
