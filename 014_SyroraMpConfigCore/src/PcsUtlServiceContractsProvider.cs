/*
 * Reads the UTL service contracts configuration from the PCS as JSON and answers questions about
 * it: whether a contract package exists, which services and versions it lists, and the download of
 * one contract's stream. The configuration is requested through one AsyncLazy, whose Value all
 * three public methods await. An Undefined JSON element stands for a failed fetch and makes these
 * methods return null or false. The XML listing of installed contracts is built once and then kept
 * in a field.
 */
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System.Text.Json;

namespace Syrora.MpConfig.Core;

public class PcsUtlServiceContractsProvider : PcsArtifactProvider, IPcsUtlServiceContractsProvider
{
    private ILogger? logger;

    /// <summary>
    /// Created on first use from the factory, or a no-op logger when no factory is set.
    /// </summary>
    private ILogger Logger => logger ??= LoggerFactory?.CreateLogger<PcsUtlServiceContractsProvider>() ??
                                         new NullLogger<PcsUtlServiceContractsProvider>();

    private ILoggerFactory? LoggerFactory { get; }

    private readonly AsyncLazy<JsonElement> UtlServiceContractsConfiguration;

    private XElement? installedUtlServiceContracts;

    public PcsUtlServiceContractsProvider(IPcsConfigurationProvider pcsConfigurationProvider,
        IPcsQueryProvider pcsQueryProvider,
        ILoggerFactory loggerFactory) : base(pcsConfigurationProvider, pcsQueryProvider, loggerFactory)
    {
        LoggerFactory = loggerFactory;
        UtlServiceContractsConfiguration = new AsyncLazy<JsonElement>(GetUtlServiceContractsAsJsonAsync);
    }

    /// <summary>
    /// Gets a UTL package from the underlying PCS.
    /// </summary>
    /// <param name="contractName">The name and contract version of the UTL package (i.e.: HI.AfterSalesReport/V2)</param>
    /// <param name="contractVersion">The version of the UTL package to get the artifact from (i.e.:2.0.3)</param>
    /// <returns>A stream containing the requested UTL service contract.</returns>
    public async Task<Stream?> GetUtlServiceContractAsync(string contractName, Version contractVersion)
    {
        JsonElement utlContractConfiguration = await UtlServiceContractsConfiguration.Value.ConfigureAwait(false);
        
        if (utlContractConfiguration.ValueKind == JsonValueKind.Undefined)
        {
            Logger.LogWarning("Failed to retrieve UTL contract configuration");
            return null;
        }
        
        Uri? packageUrl = GetPackageUrl(utlContractConfiguration, contractName, contractVersion);
        
        if (packageUrl == null)
        {
            Logger.LogWarning("UTL Package URL not found");
            return null;
        }
        
        // Downloads from the package URL combined with "UtlServiceContracts." plus the contract
        // name, for example "UtlServiceContracts.HI.AfterSalesReport/V2".
        PcsQueryResult<Stream> utlArtifactResult = await pcsQueryProvider
            .QueryPcs(packageUrl.Combine("UtlServiceContracts." + contractName), RequestType.Download)
            .ConfigureAwait(false);
        if (utlArtifactResult.Result != PcsResult.Success)
        {
            Logger.LogWarning("Failed to retrieve UTL artifact: " + utlArtifactResult.ErrorMessage);
            return null;
        }

        return utlArtifactResult.Data;
    }

    public async Task<XElement?> GetInstalledUtlServiceContracts()
    {
        // A built listing is reused. A failed fetch leaves the field null, so the failure is not
        // cached here.
        if (installedUtlServiceContracts != null) return installedUtlServiceContracts;
        JsonElement utlContractConfiguration = await UtlServiceContractsConfiguration.Value.ConfigureAwait(false);
        if (utlContractConfiguration.ValueKind == JsonValueKind.Undefined)
        {
            Logger.LogWarning("Failed to retrieve UTL contract configuration");
            return null;
        }

        // Each package entry yields its PackageUidBase16, name and version. Entries that share
        // name and uid are grouped, so two packages named "A" with one uid at versions 1.0 and 1.1
        // become one Service element with two Version children.
        var groupBy = utlContractConfiguration.GetProperty("packages").EnumerateArray().Select(p => p.GetProperty("package")).Select(p =>
        {
            string? id = p.GetProperty("metaData").GetProperty("PackageUidBase16").ToString();
            string? name = p.GetProperty("packageName").ToString();
            string? version = p.GetProperty("packageVersion").ToString();
            return (id, name, version);
        }).GroupBy(x => (x.name, x.id));
        
        installedUtlServiceContracts = new XElement("UtlServiceContracts",
            groupBy.Select(x => new XElement("Service",
                new XAttribute("Id", x.Key.id),
                new XAttribute("Name", x.Key.name),
                x.Select(y => new XElement("Version", y.version)))));

        return installedUtlServiceContracts;
    }

    private async Task<JsonElement> GetUtlServiceContractsAsJsonAsync()
    {
        // With no release number, the path asks for the schema version tagged with the configured
        // branch tag. With release number "7" it becomes "/7/" followed by the schema version and
        // "?format=detailed".
        string branchSchemeParams = string.IsNullOrEmpty(pcsConfigurationProvider.GetPcsReleaseNumber())
            ? $"/{PcsConfigurationSchemaVersion}?format=detailed&tag={pcsConfigurationProvider.ConfigurationBranchTag}"
            : $"/{pcsConfigurationProvider.GetPcsReleaseNumber()}/{PcsConfigurationSchemaVersion}?format=detailed";
        return await GetArtifactFromPcsAsync<JsonElement>($"utlservicecontractsconfigurations{branchSchemeParams}")
            .ConfigureAwait(false);
    }

    public async Task<bool> PackageExists(string contractName, Version contractVersion)
    {
        JsonElement utlContractConfiguration = await UtlServiceContractsConfiguration.Value.ConfigureAwait(false);
        return utlContractConfiguration.ValueKind != JsonValueKind.Undefined && GetPackageUrl(utlContractConfiguration, contractName, contractVersion) != null;
    }
}
