/*
 * Serves branding-restriction artifacts from PCS. When first awaited, it reads the release package
 * configuration and builds a map from each internal instrument model listed in a package's
 * "brandingInformation" to that package's branding-restrictions URL and name.
 * GetBrandingRestrictionsArtifactAsync uses the document id to pick an entry, appends the id to
 * the package URL and downloads the artifact. PackageExists searches the map's package names. Both
 * methods await the same AsyncLazy field, and problems are logged and reported as null, an empty
 * map or false.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
namespace Syrora.MpConfig.Core;
public class PcsBrandingRestrictionsProvider : PcsArtifactProvider, IPcsBrandingRestrictionsProvider
{
    private readonly IPcsReleasePackageProvider pcsReleasePackageProvider;
    /// <summary>
    /// The map is keyed by internal instrument model, and each value holds the restrictions package
    /// URL and package name.
    /// </summary>
    private readonly AsyncLazy<Dictionary<string, (string packageUrl, string packageName)>> restrictionsPackages;

    private ILogger logger;
    /// <summary>
    /// This class keeps its own logger and factory because the base class's members are private.
    /// </summary>
    private ILogger Logger => logger ??= LoggerFactory?.CreateLogger<PcsBrandingRestrictionsProvider>() ?? new NullLogger<PcsBrandingRestrictionsProvider>();

    private ILoggerFactory LoggerFactory { get; }

    public PcsBrandingRestrictionsProvider(IPcsConfigurationProvider pcsConfigurationProvider, IPcsQueryProvider pcsQueryProvider, IPcsReleasePackageProvider pcsReleasePackageProvider, ILoggerFactory loggerFactory)
        : base(pcsConfigurationProvider, pcsQueryProvider, loggerFactory)
    {
        LoggerFactory = loggerFactory;
        this.pcsReleasePackageProvider = pcsReleasePackageProvider;
        // GetRestrictionsPackages runs only when Value is first accessed, not in the constructor.
        this.restrictionsPackages = new AsyncLazy<Dictionary<string, (string packageUrl, string packageName)>>(GetRestrictionsPackages);
    }

    private async Task<Dictionary<string, (string packageUrl, string packageName)>> GetRestrictionsPackages()
    {
        var releasePackageConfig = await this.pcsReleasePackageProvider.GetReleasePackageConfiguration().ConfigureAwait(false);

        // An Undefined element means no configuration was obtained. The empty dictionary makes
        // every artifact lookup miss and PackageExists return false.
        if (releasePackageConfig.ValueKind == JsonValueKind.Undefined)
        {
            this.Logger.LogWarning("Failed to retrieve release package configuration");
            return new Dictionary<string, (string packageUrl, string packageName)>();
        }

        // Packages without a brandingRestrictions property, or whose property is null, are
        // skipped. Each remaining package contributes one pair for every entry in its
        // brandingInformation array.
        return releasePackageConfig.GetProperty("packages").EnumerateArray()
            .Where(p => p.TryGetProperty("brandingRestrictions", out var brandingRestrictions) && brandingRestrictions.ValueKind != JsonValueKind.Null)
            .SelectMany(p => p.GetProperty("brandingInformation").EnumerateArray()
                .Select(bi => (key: bi.GetProperty("internalInstrumentModel").GetString(),
                              value: (packageUrl: p.GetProperty("brandingRestrictions").GetProperty("packageUrl").GetString(),
                                      packageName: p.GetProperty("brandingRestrictions").GetProperty("packageName").GetString()))))
            .Distinct()
            .ToDictionary(x => x.key, x => x.value);
    }

    public async Task<Stream> GetBrandingRestrictionsArtifactAsync(string documentId)
    {
        var pkgs = await this.restrictionsPackages.Value.ConfigureAwait(false);
        // The lookup key is element 1 of SplitAtLastDot applied to the document id. An id whose
        // key is not in the map falls through to the warning and returns null.
        if (pkgs.TryGetValue(documentId.SplitAtLastDot()[1], out var pkg))
        {
            // The whole document id, not only the key part, is appended to the package URL.
            var url = UriExtensions.Combine(new(pkg.packageUrl), documentId ?? "");
            // A download request is used here, and the returned stream passes to the caller to
            // read and dispose.
            var result = await pcsQueryProvider.QueryPcs(url, RequestType.Download).ConfigureAwait(false);

            if (result.Result != PcsResult.Success)
            {
                this.Logger.LogWarning("Failed to retrieve BrandingRestrictions artifact: " + result.ErrorMessage);
                return null;
            }

            return result.Data;
        }

        this.Logger.LogWarning("BrandingRestrictions package URL not found");
        return null;
    }

    public async Task<bool> PackageExists(string packageName)
    {
        var pkgs = await this.restrictionsPackages.Value.ConfigureAwait(false);
        // Several models can share one package, so this compares names across all values by
        // ordinal equality.
        return pkgs.Values.Any(p => p.packageName == packageName);
    }
}
