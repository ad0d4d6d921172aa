/*
 * Fetches the HIID package configurations from PCS through a lazy lookup and answers three kinds
 * of request from them. Those are whether a package exists for a version, which interface versions
 * are listed, and the download stream of a document inside the matching package. The PCS path
 * depends on whether a release number is configured: with one, the release fixes the
 * configuration; without one, the branch tag selects it. The XML list of interface versions is
 * built on first success and kept in a field for later calls.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Syrora.MpConfig.Core;

public class PcsHiidProvider : PcsArtifactProvider, IPcsHiidProvider
{
    private ILogger? logger;
    private readonly AsyncLazy<JsonElement> HiidConfiguration;

    /// <summary>
    /// Cache for GetHiidInterfaceVersions; it stays null while the configuration cannot be
    /// retrieved, so a later call tries again.
    /// </summary>
    private XElement? hiidInterfaceVersions;
    
    private ILogger Logger => logger ?? (logger = LoggerFactory?.CreateLogger<PcsHiidProvider>() ??
                                                  new NullLogger<PcsHiidProvider>());

    private ILoggerFactory? LoggerFactory { get; }

    public PcsHiidProvider(IPcsConfigurationProvider pcsConfigurationProvider, IPcsQueryProvider pcsQueryProvider, ILoggerFactory? loggerFactory) : base(pcsConfigurationProvider, pcsQueryProvider, loggerFactory)
    {
        LoggerFactory = loggerFactory;
        HiidConfiguration = new AsyncLazy<JsonElement>(GetHiidConfigurationsAsJsonAsync);
    }


  public async Task<Stream?> GetHiidArtifactAsync(Version? hiidVersion, string? documentId = null)
  {
    var hiidConfiguration = await HiidConfiguration.Value.ConfigureAwait(false);
    if (hiidConfiguration.ValueKind == JsonValueKind.Undefined)
    {
      Logger.LogWarning("Failed to retrieve HIID configuration");
      return null;
    }

    // A null result means no HiidPackage entry matched the requested version, and the method stops
    // before any download.
    var hiidPackageUrl = GetPackageUrl(hiidConfiguration, "HiidPackage", hiidVersion);

    if (hiidPackageUrl == null)
    {
      Logger.LogWarning("HIID package URL not found");
      return null;
    }

    // Append the document id to the URL
    PcsQueryResult<Stream> response =
      await pcsQueryProvider.QueryPcs(hiidPackageUrl.Combine(documentId ?? ""), RequestType.Download).ConfigureAwait(false);
    if (response.Result != PcsResult.Success)
    {
      Logger.LogWarning("Failed to retrieve HIID artifact: " + response.ErrorMessage);
      return null;
    }

    return response.Data;
  }

    public async Task<XElement?> GetHiidInterfaceVersions()
    {
        if (hiidInterfaceVersions == null)
        {
            var hiidConfiguration = await HiidConfiguration.Value.ConfigureAwait(false);
            if (hiidConfiguration.ValueKind == JsonValueKind.Undefined)
            {
                Logger.LogWarning("Failed to retrieve HIID configuration");
                return null;
            }

            // Each element of the packages array contributes one child. Two packages with versions
            // 1.0 and 2.0 produce HiidInterfaceVersions holding two HiidInterfaceVersion elements
            // with Version="1.0" and Version="2.0".
            hiidInterfaceVersions = new XElement("HiidInterfaceVersions",
                hiidConfiguration.GetProperty("packages").EnumerateArray().Select(p =>
                    new XElement("HiidInterfaceVersion",
                        new XAttribute("Version", p.GetProperty("package").GetProperty("packageVersion").ToString()))));
        }

        return hiidInterfaceVersions;
    }

    private async Task<JsonElement> GetHiidConfigurationsAsJsonAsync()
    {
        var pcsReleaseNumber = pcsConfigurationProvider.GetPcsReleaseNumber();
        // With no release number the path is "/<schema>?format=detailed&tag=<branch tag>". With
        // release number 7 it becomes "/7/<schema>?format=detailed", and no tag is sent.
        var constraintsBlock = string.IsNullOrEmpty(pcsReleaseNumber)
            ? "/" + PcsConfigurationSchemaVersion + "?format=detailed&tag=" + pcsConfigurationProvider.ConfigurationBranchTag
            : $"/{pcsReleaseNumber}/{PcsConfigurationSchemaVersion}?format=detailed";

        return await this.GetArtifactFromPcsAsync<JsonElement>("hiidpackageconfigurations" + constraintsBlock).ConfigureAwait(false);
    }

    public async Task<bool> PackageExists(Version? hiidVersion)
    {
         var hiidConfiguration = await HiidConfiguration.Value.ConfigureAwait(false);
        if (hiidConfiguration.ValueKind == JsonValueKind.Undefined)
        {
            return false;
        }
        
        // Uses the same lookup as GetHiidArtifactAsync, so a true result means that method finds a
        // package URL for the same version.
        return GetPackageUrl(hiidConfiguration, "HiidPackage", hiidVersion) != null;
    }
}
