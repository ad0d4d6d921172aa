/*
 * Resolves the download URL of the FSPlatformConstants package from PCS through a lazy lookup. It
 * then downloads the constants artifact for a requested version from under that URL. The query
 * path is fixed, so every instance asks PCS for the same package entry. The download method and
 * PackageExists both await the same lazy value for the package URL rather than issuing their own
 * lookups.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Syrora.MpConfig.Core;

public class PcsFsPlatformConstantsProvider : PcsArtifactProvider, IPcsFsPlatformConstantsProvider
{
    private readonly string fixedFsPlatformConstantsQuery = "/packages/FSPlatformConstants/1.0/1.0";
    private ILogger? logger;
    /// <summary>
    /// Holds the packageUrl string, or null when PCS returns no usable entry; callers await its
    /// Value instead of querying PCS directly.
    /// </summary>
    private readonly AsyncLazy<string?> FsPlatformConstants;

    private ILogger Logger => logger ??= LoggerFactory?.CreateLogger<PcsFsPlatformConstantsProvider>() ??
                                         new NullLogger<PcsFsPlatformConstantsProvider>();

    private ILoggerFactory? LoggerFactory { get; }
    
    public PcsFsPlatformConstantsProvider(IPcsConfigurationProvider pcsConfigurationProvider, IPcsQueryProvider pcsQueryProvider, ILoggerFactory? loggerFactory) : base(pcsConfigurationProvider, pcsQueryProvider, loggerFactory)
    {
        LoggerFactory = loggerFactory;
        FsPlatformConstants = new AsyncLazy<string?>(GetFsPlatformConstantsUrl);
    }

    private async Task<string?> GetFsPlatformConstantsUrl()
    {
        var artifactFromPcsAsync = await this.GetArtifactFromPcsAsync<JsonElement>(fixedFsPlatformConstantsQuery).ConfigureAwait(false);
        // An Undefined element means the PCS lookup produced nothing. For a real element,
        // GetProperty throws if the entry has no packageUrl property.
        return artifactFromPcsAsync.ValueKind != JsonValueKind.Undefined ? artifactFromPcsAsync.GetProperty("packageUrl").GetString() : null;
    }

    public async Task<Stream?> GetFsPlatformConstantsArtifactAsync(Version? constantsVersion)
    {
        var fsPlatformConstants = await FsPlatformConstants.Value.ConfigureAwait(false);
        // An empty URL is handled the same way as a missing one, so the caller gets null and a
        // warning.
        if (string.IsNullOrEmpty(fsPlatformConstants))
        {
            Logger.LogWarning("FsPlatformConstants package URL not found");
            return null;
        }

        // A null version formats as an empty string, so the request ends in
        // "FSPlatformConstants?version="; version 2.1 gives "FSPlatformConstants?version=2.1".
        PcsQueryResult<Stream> response =
            await pcsQueryProvider.QueryPcs(new Uri(fsPlatformConstants).Combine($"FSPlatformConstants?version={constantsVersion}"),
                RequestType.Download)
                .ConfigureAwait(false);
        if (response.Result != PcsResult.Success)
        {
            Logger.LogWarning("Failed to retrieve FsPlatformConstants artifact: " + response.ErrorMessage);
            return null;
        }

        return response.Data;
    }

    public async Task<bool> PackageExists()
    {
        // True only when the lazy lookup produced a non-empty URL, matching the condition under
        // which GetFsPlatformConstantsArtifactAsync goes on to download.
        return !string.IsNullOrEmpty(await FsPlatformConstants.Value.ConfigureAwait(false));
    }
}
