/*
 * Downloads an FSVM document by reading the fsvm section of the release package configuration and
 * taking its packageUrl. It then requests the given document id beneath that URL through the PCS
 * query provider. The configuration comes from the injected release package provider, so this
 * class issues no configuration query of its own. Each failure it checks for is logged as a
 * warning and reported as a null stream rather than an exception.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Syrora.MpConfig.Core;

public class PcsFsvmProvider : PcsArtifactProvider, IPcsFsvmProvider
{
    private readonly IPcsReleasePackageProvider pcsReleasePackageProvider;
    private ILogger? logger;
    private ILogger Logger => logger ??= LoggerFactory?.CreateLogger<PcsFsvmProvider>() ??
                                         new NullLogger<PcsFsvmProvider>();
    private ILoggerFactory? LoggerFactory { get; }
    public PcsFsvmProvider(IPcsConfigurationProvider pcsConfigurationProvider, IPcsQueryProvider pcsQueryProvider,
        IPcsReleasePackageProvider pcsReleasePackageProvider,
        ILoggerFactory? loggerFactory) : base(pcsConfigurationProvider, pcsQueryProvider, loggerFactory)
    {
        LoggerFactory = loggerFactory;
        this.pcsReleasePackageProvider = pcsReleasePackageProvider;
    }

    public async Task<Stream?> GetFsvmArtifactAsync(string documentId)
    {
        var releasePackageConfigAsJson = await pcsReleasePackageProvider.GetReleasePackageConfiguration().ConfigureAwait(false);
        if (releasePackageConfigAsJson.ValueKind == JsonValueKind.Undefined)
        {
            Logger.LogWarning("Failed to retrieve release package configuration");
            return null;
        }

        // Only a missing fsvm section gives null here; if the section exists without packageUrl,
        // GetProperty throws KeyNotFoundException.
        var fsvmPackageUrl = releasePackageConfigAsJson.TryGetProperty("fsvm", out var fsvmElement)
            ? fsvmElement.GetProperty("packageUrl").ToString()
            : null;

        // After this check, a null documentId is replaced by an empty string before it is combined
        // with the package URL.
        if (fsvmPackageUrl == null)
        {
            Logger.LogWarning("FSVM package URL not found");
            return null;
        }

        // Append the document id to the URL
        PcsQueryResult<Stream> response =
            await pcsQueryProvider.QueryPcs(new Uri(fsvmPackageUrl).Combine(documentId ?? ""),
                RequestType.Download).ConfigureAwait(false);
        if (response.Result != PcsResult.Success)
        {
            Logger.LogWarning("Failed to retrieve FSVM artifact: " + response.ErrorMessage);
            return null;
        }

        return response.Data;
    }

    public async Task<bool> PackageExists(string packageName)
    {
        var releasePackageConfigAsJson = await pcsReleasePackageProvider.GetReleasePackageConfiguration().ConfigureAwait(false);
        if (releasePackageConfigAsJson.ValueKind == JsonValueKind.Undefined)
        {
            return false;
        }

        // The name comparison is ordinal and case-sensitive, so "Fsvm" does not match "fsvm". A
        // present fsvm section without packageName makes GetProperty throw.
        return releasePackageConfigAsJson.TryGetProperty("fsvm", out var fsvmPackageNameElement) &&
               fsvmPackageNameElement.GetProperty("packageName").ToString() == packageName;
    }
}
