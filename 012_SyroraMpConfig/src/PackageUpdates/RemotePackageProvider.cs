/*
 * Fetches package listings from the package configuration server and turns the JSON answers into
 * package descriptions. The release, HIID and UTL methods each build a relative path and pass it
 * to QueryConfiguration. QueryConfiguration joins the path to the base URL, records the request
 * context in a PcsConfiguration, then queries and parses. It returns an error object, not an
 * exception, when the URL is missing, the query fails or the JSON is invalid. The DDU method
 * builds its own URI and returns a FetchDataResult filtered by category and signing key.
 * ToPackageDescription and ToBrandingInformation parse single entries for the other methods.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Syrora.MpConfig.Core;

namespace Syrora.MpConfig.PackageUpdates;

/// <summary>
/// Reads the package listings (release packages, HIID packages, UTL service contracts and device
/// data update packages) from the package configuration server. Every call returns the
/// configuration it asked and the error, if any, instead of throwing.
/// </summary>
public class RemotePackageProvider : IRemotePackageProvider
{
    /// <summary>
    /// Sends the built URIs to the server and returns the raw result with its status, message,
    /// exception and data stream.
    /// </summary>
    private readonly IPcsQueryProvider pcsQueryProvider;
    /// <summary>
    /// Source of the base URL, client id and version, branch tag, update level and release number,
    /// read anew on each call rather than cached here.
    /// </summary>
    private readonly IPcsConfigurationProvider pcsConfigurationProvider;
    /// <summary>
    /// May be null, since the constructor parameter is optional.
    /// </summary>
    private readonly ILoggerFactory loggerFactory;
    private ILogger logger;

    /// <summary>
    /// Creates the logger on first use; with no factory it falls back to NullLoggerFactory, so
    /// warnings are silently dropped.
    /// </summary>
    private ILogger Logger => logger ??= (loggerFactory ?? NullLoggerFactory.Instance).CreateLogger<RemotePackageProvider>();

    /// <summary>
    /// Stores the dependencies without checking or calling them, so a change in the configuration
    /// provider's values between calls shows up in the next query.
    /// </summary>
    public RemotePackageProvider(IPcsQueryProvider pcsQueryProvider, IPcsConfigurationProvider pcsConfigurationProvider, ILoggerFactory loggerFactory = null)
    {
        this.pcsQueryProvider = pcsQueryProvider;
        this.pcsConfigurationProvider = pcsConfigurationProvider;
        this.loggerFactory = loggerFactory;
    }

    /// <summary>
    /// Without an update level, the client id, version, schema version and branch tag go in the
    /// query string. With a level, for example L, the path becomes
    /// releasepackageconfigurations/L?configurationSchemaVersion= followed by the schema version.
    /// </summary>
    public async Task<(IEnumerable<(PackageDescriptionInternal packageInfo, BrandingInformation[] brandingInfo)> packages, PcsConfiguration pcsConfiguration, ErrorInformation errorInformation)> GetAllReleasePackages()
    {
        // The same query the core's release package provider makes.
        var constraintsBlock = string.IsNullOrEmpty(pcsConfigurationProvider.ConfigurationUpdateLevel)
            ? $"?pcsClientId={pcsConfigurationProvider.ClientId}&pcsClientVersion={pcsConfigurationProvider.ClientVersion}&configurationSchemaVersion={PcsArtifactProvider.PcsConfigurationSchemaVersion}&tag={pcsConfigurationProvider.ConfigurationBranchTag}"
            : "/" + pcsConfigurationProvider.ConfigurationUpdateLevel + "?configurationSchemaVersion=" + PcsArtifactProvider.PcsConfigurationSchemaVersion;

        var (document, configuration, error) = await QueryConfiguration("releasepackageconfigurations" + constraintsBlock).ConfigureAwait(false);
        if (error != null)
        {
            // The configuration is still returned on failure, so the caller can see which URL and
            // context were tried.
            return (Array.Empty<(PackageDescriptionInternal, BrandingInformation[])>(), configuration, error);
        }

        // The answer must hold a packages array whose entries each have a package object, or
        // GetProperty throws. A missing brandingInformation, or one that is not an array (such as
        // null), gives an empty branding array.
        var packages = document.GetProperty("packages").EnumerateArray()
            .Select(p => (ToPackageDescription(p.GetProperty("package")),
                p.TryGetProperty("brandingInformation", out var brandings) && brandings.ValueKind == JsonValueKind.Array
                    ? brandings.EnumerateArray().Select(ToBrandingInformation).ToArray()
                    : Array.Empty<BrandingInformation>()))
            .ToArray();
        return (packages, configuration, null);
    }

    /// <summary>
    /// Uses the detailed constraints (release number or branch tag) instead of the update-level
    /// path that the release listing uses.
    /// </summary>
    public async Task<(IEnumerable<PackageDescriptionInternal> packages, PcsConfiguration pcsConfiguration, ErrorInformation errorInformation)> GetAllHiidPackages()
    {
        var (document, configuration, error) = await QueryConfiguration("hiidpackageconfigurations" + DetailedConstraints()).ConfigureAwait(false);
        return error != null
            ? (Array.Empty<PackageDescriptionInternal>(), configuration, error)
            : (document.GetProperty("packages").EnumerateArray().Select(p => ToPackageDescription(p.GetProperty("package"))).ToArray(), configuration, null);
    }

    /// <summary>
    /// Same shape as the HIID listing under a different path; entries are parsed as packages even
    /// though the tuple item is named contracts.
    /// </summary>
    public async Task<(IEnumerable<PackageDescriptionInternal> contracts, PcsConfiguration pcsConfiguration, ErrorInformation errorInformation)> GetAllUtlContracts()
    {
        var (document, configuration, error) = await QueryConfiguration("utlservicecontractsconfigurations" + DetailedConstraints()).ConfigureAwait(false);
        return error != null
            ? (Array.Empty<PackageDescriptionInternal>(), configuration, error)
            : (document.GetProperty("packages").EnumerateArray().Select(p => ToPackageDescription(p.GetProperty("package"))).ToArray(), configuration, null);
    }

    /// <summary>
    /// Builds the URI itself instead of using QueryConfiguration, so no PcsConfiguration is
    /// produced. Both forms of DetailedConstraints already contain a question mark, so appending
    /// &amp;category= continues the query string, with the enum written by its name.
    /// </summary>
    public async Task<FetchDataResult<IDictionary<DduPackageIdentification, string>>> GetAllDduPackageIdentifications(PackageCategory packageCategory, byte signingKey)
    {
        var uri = pcsConfigurationProvider.BaseUrl?.Combine("ddupackageconfigurations" + DetailedConstraints() + "&category=" + packageCategory);
        if (uri == null)
        {
            // A missing base URL yields the helper's empty identifications with a configuration
            // error, and no query is made.
            return new FetchDataResult<IDictionary<DduPackageIdentification, string>>
            {
                Data = DduPackageCategoryHelper.EmptyPackageIdentifications,
                Result = Result.PcsConfigurationError,
                ErrorMessage = "No PCS base URL provided"
            };
        }

        var queryResult = await pcsQueryProvider.QueryPcs(uri, RequestType.Query).ConfigureAwait(false);
        if (queryResult.Result != PcsResult.Success)
        {
            // A failed query is passed through Into along with the empty identifications, so
            // callers always receive a non-null Data.
            return queryResult.Into(DduPackageCategoryHelper.EmptyPackageIdentifications);
        }

        var document = await JsonSerializer.DeserializeAsync<JsonElement>(queryResult.Data).ConfigureAwait(false);
        // The server is asked by category, but each parsed identification is checked again against
        // the category and the signing key, and non-matching entries are dropped. ToDictionary
        // throws if two kept entries produce equal identifications.
        IDictionary<DduPackageIdentification, string> identifications = document.GetProperty("packages").EnumerateArray()
            .Select(p => p.GetProperty("package"))
            .Select(p => (identification: p.ToPackageIdentification(packageCategory), url: p.GetProperty("packageUrl").GetString()))
            .Where(p => p.identification.PackageCategory == packageCategory && p.identification.SigningKeyId == signingKey)
            .ToDictionary(p => p.identification, p => p.url);
        return queryResult.Into(identifications);
    }

    /// <summary>
    /// With release number R, the result is /R/ plus the schema version plus ?format=detailed.
    /// Without one, it is / plus the schema version plus ?format=detailed&amp;tag= and the branch
    /// tag.
    /// </summary>
    private string DetailedConstraints()
    {
        // A release number pins the query to that release; without one the branch tag is sent.
        var pcsReleaseNumber = pcsConfigurationProvider.GetPcsReleaseNumber();
        return string.IsNullOrEmpty(pcsReleaseNumber)
            ? "/" + PcsArtifactProvider.PcsConfigurationSchemaVersion + "?format=detailed&tag=" + pcsConfigurationProvider.ConfigurationBranchTag
            : $"/{pcsReleaseNumber}/{PcsArtifactProvider.PcsConfigurationSchemaVersion}?format=detailed";
    }

    private async Task<(JsonElement document, PcsConfiguration configuration, ErrorInformation error)> QueryConfiguration(string relativePath)
    {
        var uri = pcsConfigurationProvider.BaseUrl?.Combine(relativePath);
        // Built before the URL check, so every return, including the missing-URL one with a null
        // ConfigurationUrl, carries the same context.
        var configuration = new PcsConfiguration
        {
            ConfigurationUrl = uri,
            UpdateLevel = pcsConfigurationProvider.ConfigurationUpdateLevel,
            BranchTag = pcsConfigurationProvider.ConfigurationBranchTag,
            ClientId = pcsConfigurationProvider.ClientId,
            ClientVersion = pcsConfigurationProvider.ClientVersion
        };

        if (uri == null)
        {
            // The document is default (ValueKind Undefined) whenever an error is returned; callers
            // read it only when the error is null.
            return (default, configuration, new ErrorInformation { ErrorMessage = "No PCS base URL provided" });
        }

        var result = await pcsQueryProvider.QueryPcs(uri, RequestType.Query).ConfigureAwait(false);
        if (result.Result != PcsResult.Success)
        {
            // Only server failures are logged; a missing URL and invalid JSON return their error
            // without a log entry.
            Logger.LogWarning($"PCS> Query {uri} failed: {result.ErrorMessage}");
            return (default, configuration, new ErrorInformation { ErrorMessage = result.ErrorMessage, Exception = result.Exception });
        }

        try
        {
            return (await JsonSerializer.DeserializeAsync<JsonElement>(result.Data).ConfigureAwait(false), configuration, null);
        }
        catch (JsonException e)
        {
            // Only JsonException is turned into an error here; the caller's later property lookups
            // are outside this try.
            return (default, configuration, new ErrorInformation { ErrorMessage = $"Invalid answer from {uri}", Exception = e });
        }
    }

    private static PackageDescriptionInternal ToPackageDescription(JsonElement package)
    {
        // A missing metaData leaves a default element whose ValueKind is Undefined. The Object
        // checks below keep TryGetProperty from running on it, because TryGetProperty throws on
        // non-objects.
        var metaData = package.TryGetProperty("metaData", out var m) ? m : default;
        // packageVersion must parse with Version.Parse (for example 1.2.3) and packageUrl must be
        // an absolute URI, or construction throws. The UID is hex, so 1A2B becomes 6699. Without
        // metadata the Uid is 0 and HearingDeviceType is null.
        return new PackageDescriptionInternal
        {
            Name = package.GetProperty("packageName").GetString(),
            Version = Version.Parse(package.GetProperty("packageVersion").GetString()),
            PackageUri = new Uri(package.GetProperty("packageUrl").GetString()),
            Uid = metaData.ValueKind == JsonValueKind.Object && metaData.TryGetProperty("PackageUidBase16", out var uid)
                ? uint.Parse(uid.GetString(), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                : 0,
            HearingDeviceType = metaData.ValueKind == JsonValueKind.Object && metaData.TryGetProperty("HearingDeviceType", out var type)
                ? type.GetString()
                : null
        };
    }

    /// <summary>
    /// ToString instead of GetString also accepts numeric values, which come through as their JSON
    /// text, while strings come through unquoted. Each of the five properties must be present.
    /// </summary>
    private static BrandingInformation ToBrandingInformation(JsonElement branding) => new()
    {
        InternalInstrumentModel = branding.GetProperty("internalInstrumentModel").ToString(),
        InternalInstrumentModelUid = branding.GetProperty("internalInstrumentModelUid").ToString(),
        InternalInstrumentBrand = branding.GetProperty("internalInstrumentBrand").ToString(),
        InternalInstrumentBrandUid = branding.GetProperty("internalInstrumentBrandUid").ToString(),
        InternalInstrumentFamily = branding.GetProperty("internalInstrumentFamily").ToString()
    };
}
