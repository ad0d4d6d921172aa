/*
 * Holds the release package configuration fetched lazily from PCS and derives what the other
 * providers need from it. That covers the raw JSON, a full portfolio XML document, a merged
 * hardware values XML document, package existence checks and downloads of documents from a named
 * package version. The configuration is selected by update level when one is configured, and
 * otherwise by client id, client version, schema version and branch tag. The two XML documents are
 * built on first request and cached in fields, while the raw JSON is shared with other providers
 * through GetReleasePackageConfiguration.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Syrora.MpConfig.Core;

public class PcsReleasePackageProvider : PcsArtifactProvider, IPcsReleasePackageProvider
{
    private ILogger? logger;
    private readonly AsyncLazy<JsonElement> ReleasePackageConfiguration;

    /// <summary>
    /// Both caches stay null until their first successful build, so a failed configuration lookup
    /// is retried on the next call.
    /// </summary>
    private XElement? fullPortfolio;
    private XElement? hardwareValues;
    
    private ILogger Logger => logger ?? (logger = LoggerFactory?.CreateLogger<PcsReleasePackageProvider>() ?? new NullLogger<PcsReleasePackageProvider>());

    private ILoggerFactory? LoggerFactory { get; }

    public PcsReleasePackageProvider(IPcsConfigurationProvider pcsConfigurationProvider, IPcsQueryProvider pcsQueryProvider, ILoggerFactory? loggerFactory) : base(pcsConfigurationProvider, pcsQueryProvider, loggerFactory)
    {
        LoggerFactory = loggerFactory;
        ReleasePackageConfiguration =  new AsyncLazy<JsonElement>(GetReleasePackageConfigurationsAsJsonAsync);
    }

    public async Task<JsonElement> GetReleasePackageConfiguration()
    {
        // The FSVM and style relations providers read their sections through this method, so they
        // reuse this single lazy lookup.
        return await ReleasePackageConfiguration.Value.ConfigureAwait(false);
    }

    public async Task<XElement?> GetFullPortfolioDocument()
    {
        if (fullPortfolio == null)
        {
            var releasePackageConfigAsJson = await ReleasePackageConfiguration.Value.ConfigureAwait(false);
            if (releasePackageConfigAsJson.ValueKind == JsonValueKind.Undefined)
            {
                Logger.LogWarning("Failed to retrieve release package configuration");
                return null;
            }

            // The portfolio is built from the updateLevel string and the packages array;
            // GetProperty throws if either property is absent.
            fullPortfolio = FullPortfolioBuilder.GenerateFullPortfolio(releasePackageConfigAsJson.GetProperty("updateLevel").ToString(),
                releasePackageConfigAsJson.GetProperty("packages"), false);
        }

        return fullPortfolio;
    }

    public async Task<XElement?> GetHardwareValuesDocument()
    {
        if (hardwareValues == null)
        {
            var releasePackageConfigAsJson = await ReleasePackageConfiguration.Value.ConfigureAwait(false);
            if (releasePackageConfigAsJson.ValueKind == JsonValueKind.Undefined)
            {
                Logger.LogWarning("Failed to retrieve release package configuration");
                return null;
            }

            // Get all packages
            var packageUrls = releasePackageConfigAsJson.GetProperty("packages").EnumerateArray()
                .Select(p => p.GetProperty("package").GetProperty("packageUrl").ToString()).ToArray();

            // Get HardwareValues for each package and load it as an XElement
            var hardwareValueDocs = await Task.WhenAll(packageUrls.Select(
                async x => XElement.Load((await pcsQueryProvider.QueryPcs(new Uri(x).Combine("HardwareValues"), RequestType.Download).ConfigureAwait(false)).Data))).ConfigureAwait(false);

            // Task.WhenAll returns results in the order of packageUrls. With three packages, the
            // downloads run concurrently and the builder receives three documents in configuration
            // order.
            hardwareValues = HardwareValuesBuilder.GenerateHardwareValuesDocument(hardwareValueDocs);
        }

        return hardwareValues;
    }

    public async Task<Stream?> GetArtifactFromReleasePackageAsync(string? packageName, Version? packageVersion, string documentId)
    {
        // A null version returns before the configuration is awaited, so no PCS request is made.
        if (packageVersion == null)
        {
            return null;
        }
        
        var releasePackageConfigAsJson = await ReleasePackageConfiguration.Value.ConfigureAwait(false);
        if (releasePackageConfigAsJson.ValueKind == JsonValueKind.Undefined)
        {
            Logger.LogWarning("Failed to retrieve release package configuration");
            return null;
        }

        // A null result means no package matched the name and version. Otherwise the document id
        // is joined below with a plain slash, so URL u and id d give u/d.
        var releasePackageUrl = GetPackageUrl(releasePackageConfigAsJson, packageName, packageVersion);

        if (releasePackageUrl == null)
        {
            Logger.LogWarning("ReleasePackage URL not found");
            return null;
        }

        // Append the document id to the URL
        PcsQueryResult<Stream> response =
          await pcsQueryProvider.QueryPcs(new Uri($"{releasePackageUrl}/{documentId}"), RequestType.Download).ConfigureAwait(false);
        if (response.Result != PcsResult.Success)
        {
            Logger.LogWarning("Failed to retrieve ReleasePackage artifact: " + response.ErrorMessage);
            return null;
        }

        return response.Data;
    }

    private async Task<JsonElement> GetReleasePackageConfigurationsAsJsonAsync()
    {
        // With an empty update level the query is
        // "?pcsClientId=…&pcsClientVersion=…&configurationSchemaVersion=…&tag=…". With update
        // level 42 it becomes "/42?configurationSchemaVersion=<schema>", and the client id,
        // version and tag are not sent.
        string constraintsBlock = string.IsNullOrEmpty(pcsConfigurationProvider.ConfigurationUpdateLevel)
            ? $"?pcsClientId={pcsConfigurationProvider.ClientId}&pcsClientVersion={pcsConfigurationProvider.ClientVersion}&configurationSchemaVersion={PcsConfigurationSchemaVersion}&tag={pcsConfigurationProvider.ConfigurationBranchTag}"
            : "/" + pcsConfigurationProvider.ConfigurationUpdateLevel + "?configurationSchemaVersion=" + PcsConfigurationSchemaVersion;

        return await this.GetArtifactFromPcsAsync<JsonElement>("releasepackageconfigurations" + constraintsBlock).ConfigureAwait(false);
    }

    public async Task<bool> PackageExists(string packageName, Version? packageVersion)
    {
        var releasePackageConfigAsJson = await ReleasePackageConfiguration.Value.ConfigureAwait(false);
        if (releasePackageConfigAsJson.ValueKind == JsonValueKind.Undefined)
        {
            return false;
        }

        // Unlike GetArtifactFromReleasePackageAsync, this method does not reject a null version up
        // front but passes it on to GetPackageUrl.
        return GetPackageUrl(releasePackageConfigAsJson, packageName, packageVersion) != null;
    }
}
