/*
 * Downloads a style relations document by reading the styleRelations section of the shared release
 * package configuration and taking its packageUrl. It then requests the document id beneath that
 * URL. Configuration failures and download failures are logged as warnings and returned as null.
 * PackageExists tests for the section without throwing, whereas the artifact method reads the
 * section with GetProperty.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Syrora.MpConfig.Core;

public class PcsStyleRelationsProvider : PcsArtifactProvider, IPcsStyleRelationsProvider
{
    private readonly IPcsReleasePackageProvider pcsReleasePackageProvider;
    private ILogger? logger;
    private ILogger Logger => logger ??= LoggerFactory?.CreateLogger<PcsStyleRelationsProvider>() ??
                                         new NullLogger<PcsStyleRelationsProvider>();
    private ILoggerFactory? LoggerFactory { get; }
    public PcsStyleRelationsProvider(IPcsConfigurationProvider pcsConfigurationProvider, IPcsQueryProvider pcsQueryProvider,
        IPcsReleasePackageProvider pcsReleasePackageProvider,
        ILoggerFactory? loggerFactory) : base(pcsConfigurationProvider, pcsQueryProvider, loggerFactory)
    {
        LoggerFactory = loggerFactory;
        this.pcsReleasePackageProvider = pcsReleasePackageProvider;
    }

    public async Task<Stream?> GetStyleRelationsArtifactAsync(string documentId)
    {
        var rpDocument = await pcsReleasePackageProvider.GetReleasePackageConfiguration().ConfigureAwait(false);
        if (rpDocument.ValueKind == JsonValueKind.Undefined)
        {
            Logger.LogWarning("Failed to retrieve release package configuration");
            return null;
        }

        // GetProperty throws KeyNotFoundException when styleRelations or its packageUrl is
        // missing, instead of producing null.
        var packageUrl = rpDocument
            .GetProperty("styleRelations")
            .GetProperty("packageUrl").ToString();

        if (packageUrl == null)
        {
            Logger.LogWarning("StyleRelations package URL not found");
            return null;
        }

        // Append the document id to the URL
        var response = await pcsQueryProvider
            .QueryPcs(new Uri(packageUrl).Combine(documentId ?? ""), RequestType.Download)
            .ConfigureAwait(false);

        // Exceptions and HTTP errors are both reported through the result rather than thrown, and
        // both end here as a logged warning and a null stream.
        if (response.Result != PcsResult.Success)
        {
            Logger.LogWarning("Failed to retrieve StyleRelations artifact: " + response.ErrorMessage);
            return null;
        }

        return response.Data;
    }

    public async Task<bool> PackageExists()
    {
        var rpDocument = await pcsReleasePackageProvider.GetReleasePackageConfiguration().ConfigureAwait(false);
        // Only checks that the section exists, not that it contains a packageUrl.
        return rpDocument.ValueKind != JsonValueKind.Undefined &&
               rpDocument.TryGetProperty("styleRelations", out _);
    }
}
