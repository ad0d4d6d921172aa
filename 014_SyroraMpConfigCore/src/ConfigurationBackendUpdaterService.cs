/*
 * Downloads configuration packages as zip archives and writes the documents, document collections
 * and assemblies listed in each archive's index.xml into a store through an injected writer. It
 * also passes single-document updates, inserts and package queries straight to that writer. A
 * package URI goes through OpenLocation, which fetches it over HTTP, decrypts it when flagged and
 * opens it as a ZipArchive. ArchiveInformation parses the index, and DoAddPackage walks it,
 * sending each entry through ProcessArtifact. Each package is written between BeginPackage and
 * EndPackage, with RollbackPackage on an artifact failure, inside a transaction opened for the
 * package's container id.
 */
using System.IO.Compression;
using System.Net;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Polly;

namespace Syrora.MpConfig.Core;

/// <summary>
/// Most download and write failures come back as UpdateResult or AddPackageResult values carrying
/// the exception, so callers check Status or Success rather than catching.
/// </summary>
public sealed class ConfigurationBackendUpdaterService : IConfigurationBackendUpdaterService
{
    /// <summary>
    /// May be null when not injected; all access goes through the DataAccessor property so the null
    /// case fails with a clear NotSupportedException at first use, not at construction.
    /// </summary>
    private readonly IConfigurationDataAccessorWriter dataAccessor;
    private readonly IDecrypter decrypter;
    private readonly ILoggerFactory loggerFactory;
    /// <summary>
    /// Not readonly because the Logger property fills it on first use and reuses that instance
    /// afterwards.
    /// </summary>
    private ILogger logger;
    private readonly IHttpClientFactory httpClientFactory;

    /// <summary>
    /// Every store operation reads this property, so a service built without a writer can be
    /// constructed but throws as soon as any update, insert or package call is made.
    /// </summary>
    private IConfigurationDataAccessorWriter DataAccessor =>
        dataAccessor ?? throw new NotSupportedException("IConfigurationDataAccessorWriter is not injected into ConfigurationBackendUpdaterService.");

    private ILoggerFactory LoggerFactory => loggerFactory ?? NullLoggerFactory.Instance;
    /// <summary>
    /// The ??= assignment creates the logger once; a null factory falls back to NullLoggerFactory,
    /// and the trailing fallback covers a factory that returns null.
    /// </summary>
    private ILogger Logger => logger ??= LoggerFactory.CreateLogger<ConfigurationBackendUpdaterService>() ?? NullLogger<ConfigurationBackendUpdaterService>.Instance;

    /// <summary>
    /// Raised only from DoUpdateDocument after the writer reports success; inserts and package
    /// additions never raise it.
    /// </summary>
    public event DocumentUpdatedEventHandler? DocumentUpdated;

    public ConfigurationBackendUpdaterService(IConfigurationDataAccessorWriter dataAccessor, IDecrypter decrypter,
        IHttpClientFactory httpClientFactory, ILoggerFactory loggerFactory)
    {
        this.httpClientFactory = httpClientFactory;
        this.dataAccessor = dataAccessor;
        this.loggerFactory = loggerFactory;
        this.decrypter = decrypter;
    }

    /// <summary>
    /// Pass-through to the writer; the writer decides what is written to tempFilePath.
    /// </summary>
    public void SaveToFile(string databaseName, string tempFilePath)
    {
        DataAccessor.SaveToFile(databaseName, tempFilePath);
    }

    public async Task SaveToFileAsync(string databaseName, string tempFilePath, CancellationToken cancellationToken)
    {
        await DataAccessor.SaveToFileAsync(databaseName, tempFilePath, cancellationToken).ConfigureAwait(false);
    }

    public async Task<UpdateResult> UpdateDocument(string documentId, XElement document)
    {
        // The sensor is disposed when the method returns, so its span includes the awaited update.
        using var performanceSensor = PerformanceLogging.CreatePerformanceSensor(LoggerFactory, "ConfigurationBackendUpdaterService", "UpdateDocument(documentId,document)");
        // A null version is passed deliberately here; the writer receives null rather than a
        // default version.
        return await DoUpdateDocument(documentId, null, document).ConfigureAwait(false);
    }

    public async Task<UpdateResult> UpdateDocument(string documentId, Version version, XElement document)
    {
        using var performanceSensor = PerformanceLogging.CreatePerformanceSensor(LoggerFactory, "ConfigurationBackendUpdaterService", "UpdateDocument(documentId,version,document)");
        // Checked before DoUpdateDocument's try block, so a null version throws to the caller
        // instead of becoming a failed UpdateResult.
        ArgumentNullException.ThrowIfNull(version);
        return await DoUpdateDocument(documentId, version, document).ConfigureAwait(false);
    }

    private async Task<UpdateResult> DoUpdateDocument(string documentId, Version? version, XElement document)
    {
        try
        {
            // The write runs synchronously; the returned task is already complete.
            var success = DataAccessor.UpdateDocument(documentId, version, document);
            // Handlers run synchronously on the calling thread before the result is returned, and
            // an exception from a handler is caught below and reported as Success = false.
            if (success) DocumentUpdated?.Invoke(documentId, version, document);
            return await Task.FromResult(new UpdateResult {Success = success}).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            // Any writer exception becomes a failed result with the exception attached, so callers
            // never see it thrown.
            return new UpdateResult {Success = false, RelatedException = ex};
        }
    }

    public async Task<UpdateResult> InsertDocument(string documentId, XElement document)
    {
        using var performanceSensor = PerformanceLogging.CreatePerformanceSensor(LoggerFactory, "ConfigurationBackendUpdaterService", "InsertDocument(documentId,document)");
        return await DoInsertDocument(documentId, null, document).ConfigureAwait(false);
    }

    public async Task<UpdateResult> InsertDocument(string documentId, Version version, XElement document)
    {
        using var performanceSensor = PerformanceLogging.CreatePerformanceSensor(LoggerFactory, "ConfigurationBackendUpdaterService", "InsertDocument(documentId,version,document)");
        return await DoInsertDocument(documentId, version, document).ConfigureAwait(false);
    }

    private async Task<UpdateResult> DoInsertDocument(string documentId, Version? version, XElement document)
    {
        try
        {
            // Unlike updates, a successful insert raises no DocumentUpdated event.
            var success = DataAccessor.InsertDocument(documentId, version, document);
            return await Task.FromResult(new UpdateResult {Success = success}).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            return new UpdateResult {Success = false, RelatedException = ex};
        }
    }

    /// <summary>
    /// The public order is name, version, category, while the writer takes name, category, version;
    /// keep that mapping when editing either call.
    /// </summary>
    public bool HasPackage(string packageName, Version packageVersion, string? packageCategory)
    {
        using var performanceSensor = PerformanceLogging.CreatePerformanceSensor(LoggerFactory, "ConfigurationBackendUpdaterService", "HasPackage");
        return DataAccessor.PackageExists(packageName, packageCategory, packageVersion);
    }

    /// <summary>
    /// Same argument reordering as HasPackage: category goes before version in the writer call.
    /// </summary>
    public bool RemovePackage(string packageName, Version packageVersion, string? packageCategory)
    {
        using var performanceSensor = PerformanceLogging.CreatePerformanceSensor(LoggerFactory, "ConfigurationBackendUpdaterService", "RemovePackage");
        return DataAccessor.RemovePackage(packageName, packageCategory, packageVersion);
    }

    /// <summary>
    /// Adds multiple packages to database. If a package already exists it is not added. If a package fails to be added, the transaction for that package is aborted, and
    /// remaining packages will try to be applied.
    /// </summary>
    /// <param name="packageLocations">list of URI's to add zip archive packages from</param>
    /// <returns>array with tuples, 'item1' being the URI formatted as string and 'item2' being the result of the operation</returns>
    public async Task<(Uri, AddPackageResult)[]> AddPackages(Uri[] packageLocations)
    {
        using PerformanceSensor? performanceSensor = PerformanceLogging.CreatePerformanceSensor(LoggerFactory, "ConfigurationBackendUpdaterService", "AddPackages");

        // Get Stream for all files from web in parallel using HTTP as get does not support batch operations from PCS
        var packages = await Task.WhenAll(packageLocations.Select(async packageLocation => new
        {
            PackageResult = await OpenLocation(packageLocation.ToString()).ConfigureAwait(false),
            PackageLocation = packageLocation
        })).ConfigureAwait(false);

        // Downloads that were throttled or produced no archive are turned into results here and
        // never reach a transaction.
        var invalidPackages = packages
            .Where(result => result.PackageResult.Throttled || result.PackageResult.Archive == null)
            .Select(result => (item1: result.PackageLocation, item2: new AddPackageResult
            {
                Status = result.PackageResult.Throttled ? AddPackageStatus.Throttled : AddPackageStatus.NotFound,
                Message = result.PackageResult.Message,
                RelatedException = result.PackageResult.Exception
            })).ToArray();

        // The ArchiveInformation constructor throws on a missing or duplicate index.xml. Such a
        // package gets an Error result and its archive is disposed; the others are still added.
        var archives = packages
            .Where(result => !result.PackageResult.Throttled && result.PackageResult.Archive != null)
            .Select(result =>
            {
                try
                {
                    // item3 carries the response's constants-encoded flag through to DoAddPackage;
                    // a null error marks the archive as usable.
                    return (item1: result.PackageLocation, item2: new ArchiveInformation(result.PackageResult.Archive!), item3: result.PackageResult.HasEncodedContants, error: (AddPackageResult?)null);
                }
                catch (Exception ex)
                {
                    // The archive is disposed here because no ArchiveInformation owns it once the
                    // constructor has failed.
                    result.PackageResult.Archive!.Dispose();
                    return (item1: result.PackageLocation, item2: null!, item3: false, error: new AddPackageResult {Status = AddPackageStatus.Error, RelatedException = ex});
                }
            }).ToArray();

        // Valid packages come first, grouped by container, with invalid ones and those with an
        // unreadable index appended. The output is therefore not in the order of packageLocations.
        return archives
            .Where(result => result.error == null)
            .GroupBy(result => result.Item2.ContainerId)
            .SelectMany(group =>
            {
                // One transaction per ContainerId: packages sharing a container are written inside
                // a single scope in their download order.
                var results = new List<(Uri, AddPackageResult)>();
                using ITransactionScope? transactionScope = DataAccessor.BeginTransaction(group.Key);
                // The error element is discarded because only entries with a null error reach this
                // group.
                foreach ((Uri item1, ArchiveInformation? archiveInformation, bool item3, _) in group)
                {
                    // DoAddPackage disposes the archive and rolls back its own package on failure,
                    // so one bad package leaves the others in the group untouched.
                    var addResult = DoAddPackage(archiveInformation, item3);
                    results.Add((item1, addResult));
                }

                // The group's transaction is committed whatever the per-package statuses are,
                // since failed packages have already been undone with RollbackPackage.
                DataAccessor?.CommitTransaction(transactionScope);

                return results;
            })
            .Concat(invalidPackages)
            .Concat(archives.Where(result => result.error != null).Select(result => (result.item1, result.error!)))
            .ToArray();
    }

    public async Task<AddPackageResult> AddPackage(Uri packageUri)
    {
        using PerformanceSensor? performanceSensor = PerformanceLogging.CreatePerformanceSensor(LoggerFactory, "ConfigurationBackendUpdaterService", "AddPackage");

        try
        {
            // OpenLocation reports download problems in its tuple rather than throwing, so the
            // catch below mainly covers index parsing and transaction errors.
            var (archive, hasEncodedConstants, message, exception, throttled) = await OpenLocation(packageUri.ToString()).ConfigureAwait(false);
            // For example, a failed download yields archive null and Throttled false, so the
            // caller gets NotFound with the message and exception from OpenLocation.
            if (throttled || archive == null)
                return new AddPackageResult
                {
                    Status = throttled ? AddPackageStatus.Throttled : AddPackageStatus.NotFound,
                    RelatedException = exception,
                    Message = message
                };

            // The encoded-constants flag from the response headers decides whether AddDocument may
            // serialize constants again.
            return AddSinglePackage(archive, hasEncodedConstants);
        }
        catch (Exception ex)
        {
            // Reached, for example, when index.xml is missing or duplicated, because
            // ArchiveInformation throws before any transaction is opened.
            Logger.LogWarning(ex, "Aborting AddPackage(): There was an error adding a package, Exception:" + ex.GetType().Name + " - Stacktrace for error: " + ex.StackTrace);
            return new AddPackageResult
            {
                Status = AddPackageStatus.Error,
                RelatedException = ex
            };
        }
    }

    public AddPackageResult AddPackage(ZipArchive archive)
    {
        using var performanceSensor = PerformanceLogging.CreatePerformanceSensor(LoggerFactory, "ConfigurationBackendUpdaterService", "AddPackage");
        // A caller-supplied archive has no response headers, so the flag is false and any
        // SerializeConstantsToBinary build action is applied.
        return AddSinglePackage(archive, false);
    }

    /// <summary>
    /// Unlike AddPackage(Uri), an exception from the ArchiveInformation constructor is not caught
    /// here and reaches the caller.
    /// </summary>
    private AddPackageResult AddSinglePackage(ZipArchive archive, bool hasEncodedConstants)
    {
        // Parsing index.xml first gives the container id needed to open the transaction.
        var archiveInformation = new ArchiveInformation(archive);
        using ITransactionScope transactionScope = DataAccessor.BeginTransaction(archiveInformation.ContainerId);

        AddPackageResult result = DoAddPackage(archiveInformation, hasEncodedConstants);
        // Any status other than Success aborts, including AlreadyExists; in that case nothing was
        // written, because DoAddPackage returns before BeginPackage.
        if (result.Status != AddPackageStatus.Success)
        {
            DataAccessor.AbortTransaction(transactionScope);
        }
        else
        {
            DataAccessor?.CommitTransaction(transactionScope);
        }

        return result;
    }

    /// <summary>
    /// Order is fixed: existence check, BeginPackage, one ProcessArtifact per index entry, then
    /// EndPackage; the first failing artifact stops the loop and rolls back the package.
    /// </summary>
    private AddPackageResult DoAddPackage(ArchiveInformation archiveInformation, bool hasEncodedConstants = false)
    {
        try
        {
            // The using disposes the archive on every return path, so callers must not touch it
            // after this call.
            using (archiveInformation.Archive)
            {
                if (PackageExists(archiveInformation))
                {
                    // A package with the same name, category and version is skipped without
                    // writing anything.
                    return new AddPackageResult {Status = AddPackageStatus.AlreadyExists};
                }

                // A false return means no package was begun, so this path returns without
                // RollbackPackage.
                if (!DataAccessor.BeginPackage(archiveInformation.PackageName, archiveInformation.PackageCategory, archiveInformation.PackageVersion))
                {
                    return new AddPackageResult
                    {
                        Status = AddPackageStatus.Error,
                        Message = $"Failed to invoke {nameof(IConfigurationDataAccessorWriter.BeginPackage)} for the package with name: '{archiveInformation.PackageName}', category: '{archiveInformation.PackageCategory}' and version: '{archiveInformation.PackageVersion}'"
                    };
                }

                // Entries are processed in document order; a missing ReferencedDocuments element
                // throws here and is handled by the outer catch.
                foreach (XElement indexElement in archiveInformation.Index.Element("ReferencedDocuments")!.Elements())
                {
                    // A missing Id attribute throws outside the inner try and is reported by the
                    // outer catch, which also rolls back.
                    string id = indexElement.Attribute("Id")!.Value;
                    string? artifactVersion = indexElement.Attribute("Version")?.Value;
                    // An entry with Id "index" is never stored as an artifact.
                    if (id == "index") continue;

                    try
                    {
                        AddPackageResult addResult = ProcessArtifact(id, artifactVersion, archiveInformation.ContainerId, indexElement, archiveInformation.Archive,
                            archiveInformation.PackageVersion, hasEncodedConstants);
                        if (addResult.Status != AddPackageStatus.Success)
                        {
                            // The package is rolled back before the failed result is returned, so
                            // the transaction owner sees no partial package whether it aborts or
                            // commits.
                            DataAccessor.RollbackPackage(archiveInformation.PackageName, archiveInformation.PackageCategory, archiveInformation.PackageVersion);
                            return addResult;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions such as a malformed Version attribute, a missing zip entry or
                        // an unsupported element name all end here with the package rolled back.
                        DataAccessor.RollbackPackage(archiveInformation.PackageName, archiveInformation.PackageCategory, archiveInformation.PackageVersion);
                        var message =
                            $"Error loading {indexElement.Name} {indexElement.Value} from package {archiveInformation.PackageName} ({archiveInformation.PackageVersion})";
                        Logger?.LogWarning(ex, $"{message}. Aborting transaction. AddPackage() threw exception within foreach ReferencedDocuments, Exception:{ex.GetType().Name} - Stacktrace for error: {ex.StackTrace}");
                        return new AddPackageResult
                        {
                            Status = AddPackageStatus.Error,
                            RelatedException = ex,
                            Message = message
                        };
                    }
                }

                // Reached only when every referenced artifact returned Success.
                DataAccessor.EndPackage(archiveInformation.PackageName, archiveInformation.PackageCategory, archiveInformation.PackageVersion);
                return new AddPackageResult {Status = AddPackageStatus.Success};
            }
        }
        catch (Exception ex)
        {
            // Catches failures outside the artifact loop, such as a missing ReferencedDocuments
            // element, and rolls back before returning Error.
            DataAccessor.RollbackPackage(archiveInformation.PackageName, archiveInformation.PackageCategory, archiveInformation.PackageVersion);
            Logger?.LogWarning(ex, "Aborting AddPackage(): There was an error adding a package, Exception:" + ex.GetType().Name + " - Stacktrace for error: " + ex.StackTrace);
            return new AddPackageResult
            {
                Status = AddPackageStatus.Error,
                RelatedException = ex
            };
        }
    }

    private bool PackageExists(ArchiveInformation archiveInformation)
    {
        return DataAccessor.PackageExists(archiveInformation.PackageName, archiveInformation.PackageCategory, archiveInformation.PackageVersion);
    }

    private AddPackageResult ProcessArtifact(string artifactId, string? artifactVersion, string containerId, XElement indexElement, ZipArchive archive, Version packageVersion,
        bool hasEncodedConstants)
    {
        // Stored ids are qualified by container; for example, container "Cfg" and artifact "Main"
        // give "Cfg.Main".
        string id = containerId + "." + artifactId;
        // For example, Version="2.1.3" parses to 2.1.3, Version="" gives null and a missing
        // attribute takes the package version; a malformed value makes Version.Parse throw.
        Version? version = artifactVersion switch
        {
            "" => null, // "empty versions" (from attribute) are null
            null => packageVersion, // missing versions (no attribute) defaults to the package version
            _ => Version.Parse(artifactVersion)
        };

        // XName compares with a string through its implicit conversion, so each case matches the
        // local name with no namespace.
        switch (indexElement.Name)
        {
            case { } name when name == "Document":
                return AddDocument(indexElement, archive, id, version, hasEncodedConstants);

            case { } name when name == "DocumentCollection":
                return AddDocumentCollection(archive, id, artifactId, version);

            case { } name when name == "Assembly":
                return AddAssembly(indexElement, archive, id, version);
            default:
                // The throw is caught in DoAddPackage, which rolls back the package and returns
                // Error.
                throw new NotSupportedException($"Unsupported document type: {indexElement.Name}");
        }
    }

    /// <summary>
    /// The element's text is the zip entry path of the document.
    /// </summary>
    private AddPackageResult AddDocument(XElement indexElement, ZipArchive archive, string id, Version? version, bool hasEncodedConstants)
    {
        // When the server already sent constants encoded, the build action is ignored and the
        // entry is stored as is.
        if (!hasEncodedConstants)
        {
            string? buildAction = indexElement.Attribute("BuildAction")?.Value;
            if (buildAction == "SerializeConstantsToBinary")
            {
                // The entry is parsed as XML first because the serializer works on an XElement.
                var transformer = ConstantsSerializer.SerializeConstantsToBinary(LoadDocument(archive, indexElement.Value));
                // The InsertDocument overload is picked by the type of the serializer's result
                // through the generic AddDocumentInternal.
                return AddDocumentInternal(transformer, id, version, DataAccessor.InsertDocument);
            }
        }

        using Stream document = OpenStream(archive, indexElement.Value);
        // The entry stream stays open until the writer returns and is disposed afterwards.
        return AddDocumentInternal(document, id, version, DataAccessor.InsertDocument);
    }

    private AddPackageResult AddDocumentCollection(ZipArchive archive, string id, string collectionId, Version? version)
    {
        // The query is lazy: each entry stream opens only when the writer enumerates it. For
        // example, collectionId "Forms" matches "Forms/a.xml" and "Forms/sub/b.xml", and an empty
        // sequence is passed when nothing matches.
        IEnumerable<Stream> collection = archive.Entries
            .Where(e => e.FullName.StartsWith(collectionId + "/"))
            .Select(e => e.Open());

        // The prefix match uses the bare artifact id, while the stored id carries the container
        // prefix.
        bool success = DataAccessor.InsertDocumentCollection(id, version?.ToMajorMinor(), collection);
        if (!success)
        {
            Logger?.LogWarning($"Aborting transaction AddPackage() can't InsertDocumentCollection - id: {id}, packageVersion: {version?.ToMajorMinor()}");
            return new AddPackageResult {Status = AddPackageStatus.Error};
        }

        return new AddPackageResult {Status = AddPackageStatus.Success};
    }

    private AddPackageResult AddAssembly(XElement indexElement, ZipArchive archive, string id, Version? version)
    {
        // Single throws when the path is missing or appears more than once; DoAddPackage turns
        // that into Error.
        ZipArchiveEntry zipArchiveEntry = archive.Entries.Single(e => e.FullName == indexElement.Value);
        using var stream = new MemoryStream();
        // The entry is buffered in memory because InsertBinary takes a byte array.
        zipArchiveEntry.Open().CopyTo(stream);
        var assemblyContent = stream.ToArray();
        bool success = DataAccessor.InsertBinary(id, version?.ToMajorMinor(), assemblyContent);
        if (!success)
        {
            Logger?.LogWarning($"Aborting transaction AddPackage() can't InsertBinary - id: {id}, packageVersion: {version?.ToMajorMinor()}");
            return new AddPackageResult {Status = AddPackageStatus.Error};
        }

        return new AddPackageResult {Status = AddPackageStatus.Success};
    }

    /// <summary>
    /// Shared by both AddDocument branches; T is either the raw entry stream or the serializer's
    /// result, and insertDocumentFunction is the matching writer overload.
    /// </summary>
    private AddPackageResult AddDocumentInternal<T>(T document, string id, Version? version, Func<string, Version?, T, bool> insertDocumentFunction)
    {
        // A false return from the writer becomes Error, which makes DoAddPackage roll back the
        // package.
        var success = insertDocumentFunction.Invoke(id, version?.ToMajorMinor(), document);
        if (!success)
        {
            Logger?.LogWarning($"Aborting transaction AddPackage() can't InsertDocument - id: {id}, packageVersion: {version?.ToMajorMinor()}");
            return new AddPackageResult {Status = AddPackageStatus.Error};
        }

        return new AddPackageResult {Status = AddPackageStatus.Success};
    }

    private static Stream OpenStream(ZipArchive archive, string identifier)
    {
        // Matching is on the exact, case-sensitive FullName; zero or several matches throw
        // InvalidOperationException.
        return archive.Entries.Single(e => e.FullName == identifier).Open();
    }

    private static XElement LoadDocument(ZipArchive archive, string identifier)
    {
        using Stream stream = OpenStream(archive, identifier);
        // The whole document is read before the stream is disposed, so the returned element does
        // not depend on the archive.
        return XElement.Load(stream);
    }

    /// <summary>
    /// A null Archive marks failure, with Message and Exception describing it; callers map the
    /// Throttled element to a Throttled status and otherwise report NotFound.
    /// </summary>
    private async Task<(ZipArchive? Archive, bool HasEncodedContants, string Message, Exception? Exception, bool Throttled)> OpenLocation(string packageLocation)
    {
        // A string that is not an absolute URI returns before any HTTP request is made.
        if (!Uri.TryCreate(packageLocation, UriKind.Absolute, out var packageUri))
        {
            return (null, false, $"Bad package URI: {packageLocation}", null, true);
        }

        try
        {
            // ResponseHeadersRead returns once the headers arrive, so the body is read later
            // through the stream handed to ZipArchive.
            HttpResponseMessage responseMessage = await httpClientFactory.CreateClient("PcsDownloadClient").SendAsync(new HttpRequestMessage(HttpMethod.Get, packageUri), HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);
            if (responseMessage.StatusCode == HttpStatusCode.NotFound)
            {
                Logger?.LogWarning($"Error downloading configuration package at '{packageLocation}'. No package found.");
                return (null, false, responseMessage.ReasonPhrase!, null, true);
            }

            // Any status other than 200 is a failure here, so a redirect or another 2xx code also
            // yields no archive.
            if (responseMessage.StatusCode != HttpStatusCode.OK)
            {
                Logger?.LogWarning($"Error downloading configuration package at '{packageLocation}'. " +
                                   $"Response status code: {responseMessage.StatusCode}, response phrase: {responseMessage.ReasonPhrase}");

                return (null, false, responseMessage.ReasonPhrase!, null, false);
            }

            // The X-Cache header is looked up on the response headers first and then on the
            // content headers; it is only logged and does not change the result.
            if (responseMessage.Headers.TryGetValues("X-Cache", out var values))
            {
                Logger?.LogInformation("X-Cache: " + values.FirstOrDefault() + ", MpConfig Call to PCS: " + packageLocation);
            }
            else
            {
                if (responseMessage.Content.Headers.TryGetValues("X-Cache", out var mvalues))
                {
                    Logger?.LogInformation("X-Cache: " + mvalues.FirstOrDefault() + ", MpConfig Call to PCS: " + packageLocation);
                }
                else Logger?.LogInformation("X-Cache not found, MpConfig Call to PCS: " + packageLocation);
            }
            // Contains is checked first because HttpHeaders.GetValues throws when the header is
            // absent; each flag needs an exact value match, so other values leave it false.
            bool hasEncodedConstants = responseMessage.Headers.Contains("X-GALMERIA-Encoding") && responseMessage.Headers.GetValues("X-GALMERIA-Encoding").Contains("CONSTANTS-ENCODED");
            bool hasEncryptedContent = responseMessage.Headers.Contains("X-GALMERIA-ENCRYPTION") && responseMessage.Headers.GetValues("X-GALMERIA-ENCRYPTION").Contains("SHARED-SECRET-ENCRYPTION");

            Stream inputStream = await responseMessage.Content.ReadAsStreamAsync().ConfigureAwait(false);
            // When encryption is flagged, the archive reads from the decrypter's stream instead of
            // the raw body.
            ZipArchive archive = new(hasEncryptedContent ? decrypter.Decrypt(inputStream) : inputStream);
            // An empty message and null exception mark success.
            return (archive, hasEncodedConstants, "", null, false);
        }
        catch (HttpRequestException requestException)
        {
            Logger?.LogWarning(requestException, $"Error downloading configuration package ({packageLocation}), HttpRequestException, StackTrace:" + requestException.StackTrace);
            // Network-level failures keep the exception and set Throttled to false, so callers
            // report NotFound with it attached.
            return (null, false, "HTTP error while downloading package", requestException, false);
        }
        catch (Exception ex)
        {
            Logger?.LogWarning(ex, $"Unhandled exception while downloading package '{packageLocation}', Exception:{ex.GetType().Name}, StackTrace:{ex.StackTrace}");
            return (null, false, "Unhandled exception while downloading package", ex, false);
        }
    }
}

/// <summary>
/// Pairs an open archive with its parsed index.xml; the package attributes are read from the index
/// again on every property access.
/// </summary>
internal sealed class ArchiveInformation
{
    private readonly ZipArchive archive;
    private readonly XElement index;

    public ArchiveInformation(ZipArchive archive)
    {
        this.archive = archive;
        // Single throws when index.xml is missing or appears more than once, which is the failure
        // AddPackages catches per package.
        ZipArchiveEntry indexEntry = archive.Entries.Single(e => e.FullName == "index.xml");
        // The index is parsed eagerly, so malformed XML also fails in the constructor rather than
        // later.
        index = XElement.Load(indexEntry.Open());
    }

    public XElement Index => index;

    public ZipArchive Archive => archive;

    public string PackageName => index.Attribute("PackageName")!.Value;

    /// <summary>
    /// Parsed on each access; a missing or malformed PackageVersion attribute throws at the first
    /// use, inside the caller's error handling.
    /// </summary>
    public Version PackageVersion => Version.Parse(index.Attribute("PackageVersion")!.Value);

    /// <summary>
    /// Optional: a missing attribute gives null, which is passed on to the writer and to the
    /// container-id lookup.
    /// </summary>
    public string? PackageCategory => index.Attribute("PackageCategory")?.Value;

    /// <summary>
    /// Derived from name and category; AddPackages groups by it and each transaction is opened for
    /// it.
    /// </summary>
    public string ContainerId => ArtifactIdentification.GetDatabaseName(PackageName, PackageCategory);
}
