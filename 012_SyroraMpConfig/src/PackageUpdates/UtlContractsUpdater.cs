/*
 * Keeps the UTL service contract packages installed in the configuration backend in step with
 * those a remote package provider offers. Each public entry point fetches the remote contract list
 * through GetRemoteUtlServiceContracts and drops contracts the resolver reports as installed. It
 * hands the rest to InstallPackages, which adds them through the backend updater, records them in
 * the InstalledContracts XML and then writes that XML back as one document. The instrument entry
 * point first works out which contracts a generic model supports, reading the local backend and
 * falling back to the remote release packages. Every result pairs per-package PackageResult values
 * with PCS query information and an overall success flag.
 */
#region

using System.Xml.Linq;
using Syrora.MpConfig.Core;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

#endregion

namespace Syrora.MpConfig.PackageUpdates;

/// <summary>
/// Provides functionality for checking and installing updates for UTL service contracts in the MPConfig system.
/// </summary>
public class UtlContractsUpdater : IUtlContractsUpdater
{
    private readonly IConfigurationBackendReaderService configurationBackendReaderService;
    private readonly IConfigurationBackendUpdaterService configurationBackendUpdaterService;
    private readonly IRemotePackageProvider remotePackageProvider;
    private readonly IPcsQueryProvider pcsQueryProvider;
    /// <summary>
    /// Supplies both the installed-contracts XML that InstallPackages edits in place and the
    /// hardware values document used to map a generic model uid to its id.
    /// </summary>
    private readonly DocumentRetrieval documentRetrieval;
    /// <summary>
    /// Answers every "is it installed" check and the name/uid lookups, so its view of installed
    /// contracts decides what gets installed.
    /// </summary>
    private readonly UtlServiceContractsResolver utlServiceContractsResolver;
    private readonly ILoggerFactory loggerFactory;

    /// <summary>
    /// Initializes a new instance of the <see cref="UtlContractsUpdater"/> class.
    /// </summary>
    /// <param name="configurationBackendReaderService">The configuration backend reader service.</param>
    /// <param name="configurationBackendUpdaterService">The configuration backend updater service.</param>
    /// <param name="remotePackageProvider">The remote package provider.</param>
    /// <param name="pcsQueryProvider">The PCS query provider.</param>
    /// <param name="documentRetrieval">The document retrieval service.</param>
    /// <param name="utlServiceContractsResolver">The UTL service contracts resolver.</param>
    /// <param name="loggerFactory">The logger factory.</param>
    public UtlContractsUpdater(
        IConfigurationBackendReaderService configurationBackendReaderService,
        IConfigurationBackendUpdaterService configurationBackendUpdaterService,
        IRemotePackageProvider remotePackageProvider,
        IPcsQueryProvider pcsQueryProvider,
        DocumentRetrieval documentRetrieval,
        UtlServiceContractsResolver utlServiceContractsResolver,
        ILoggerFactory? loggerFactory = null)
    {
        this.configurationBackendReaderService = configurationBackendReaderService;
        this.configurationBackendUpdaterService = configurationBackendUpdaterService;
        this.remotePackageProvider = remotePackageProvider;
        this.pcsQueryProvider = pcsQueryProvider;
        this.documentRetrieval = documentRetrieval;
        this.utlServiceContractsResolver = utlServiceContractsResolver;
        // Stored even when null; the LoggerFactory property below substitutes the null factory, so
        // members must read that property rather than this field.
        this.loggerFactory = loggerFactory!;
    }

    private ILoggerFactory LoggerFactory => loggerFactory ?? NullLoggerFactory.Instance;

    private ILogger? logger;

    /// <summary>
    /// Created on first use and cached, so every later log call reuses the same logger.
    /// </summary>
    private ILogger Logger => logger ??= LoggerFactoryExtensions.CreateLogger<UtlContractsUpdater>(LoggerFactory);

    /// <inheritdoc />
    public async Task<PackageUpdaterResult<PackageResult[], PcsQueryInformation>> CheckForUtlContractUpdates()
    {
        // Disposing the sensor at the end of the method times the whole call, including the
        // awaited remote query and installs.
        using var performanceLogging =
            PerformanceLogging.CreatePerformanceSensor(LoggerFactory, nameof(UtlContractsUpdater), nameof(this.CheckForUtlContractUpdates));
        var (allPackages, pcsQueryInformation) = await GetRemoteUtlServiceContracts().ConfigureAwait(false);
        // A failed remote query installs nothing and returns an empty result, with the query
        // details passed back to the caller.
        if (pcsQueryInformation.QueryErrorInformation != null)
            return new PackageUpdaterResult<PackageResult[], PcsQueryInformation>
            {
                Result = Array.Empty<PackageResult>(),
                AdditionalInformation = pcsQueryInformation,
                Succeeded = false
            };

        // Only remote packages the resolver does not report as installed are sent on for
        // installation.
        var packagesToInstall = allPackages.Where(package => !IsPackageInstalled(package.Uid, package.Version)).ToArray();
        var (addPackageResults, success) = await InstallPackages(packagesToInstall).ConfigureAwait(false);
        // Install results come first, followed by every other remote package reported as Found
        // with PackageInstalled false; for example, 5 remote packages with 2 missing locally give
        // 2 install results plus 3 Found entries.
        return new PackageUpdaterResult<PackageResult[], PcsQueryInformation>
        {
            Result = addPackageResults.Concat(allPackages.Except(packagesToInstall)
                .Select(p => new PackageResult
                {
                    Status = PackageAvailabilityStatus.Found, 
                    Package = p.ToPackageDescription(), 
                    PackageInstalled = false
                })).ToArray(),
            AdditionalInformation = pcsQueryInformation,
            Succeeded = success
        };
    }

    /// <summary>
    /// Installs the given packages in one backend call, records each successful or already-existing
    /// one in the InstalledContracts XML, and persists that XML afterwards; the flag is false if
    /// any package or the document write fails.
    /// </summary>
    private async Task<(PackageResult[] installedPackages, bool success)> InstallPackages(params PackageDescriptionInternal[] packages)
    {
        var installedPackages = new List<PackageResult>();
        // Loaded before the empty check and edited in place by ProcessPackageDescriptionInternal;
        // it is written back only after every package has been processed.
        var installedUtlServiceContracts = documentRetrieval.RetrieveInstalledUtlServiceContracts();
        var success = true;

        if (!packages.Any()) return (Array.Empty<PackageResult>(), success);

        // Keyed by PackageUri so that each backend result can be mapped back to its description;
        // two packages sharing a URI make ToDictionary throw before anything is added.
        var packagesSet = packages.ToDictionary(p => p.PackageUri, p => p);
        // All URIs go to the backend in a single batch, and the loop below iterates over the
        // returned pairs rather than over the input.
        var result = await configurationBackendUpdaterService.AddPackages(packagesSet.Keys.ToArray()).ConfigureAwait(false);
        foreach (var (packageUri, addPackageResult) in result)
        {
            var utlServiceContractDescription = packagesSet[packageUri];
            try
            {
                // A false return still yields a packageResult, so failed packages appear in the
                // output; only an exception leaves a package without an entry.
                if (!ProcessPackageDescriptionInternal(utlServiceContractDescription, addPackageResult, installedUtlServiceContracts,
                        out var packageResult))
                    success = false;

                installedPackages.Add(packageResult);
            }
            catch (Exception e)
            {
                // Exceptions from processing, such as duplicate Service elements or an unknown
                // status, are logged here and mark the run failed while the loop continues with
                // the next package.
                Logger.LogError(
                    e, $"{nameof(UtlContractsUpdater)}> An error occured when trying to update InstalledUtlServiceContracts with the package: {utlServiceContractDescription} - URI: {utlServiceContractDescription?.PackageUri}");
                success = false;
            }
        }

        UpdateResult? updateInstalledUtlServiceContractsResult = null;
        try
        {
            // The whole InstalledContracts element is written back even when no package succeeded,
            // which stores the unchanged XML in that case.
            updateInstalledUtlServiceContractsResult =
                await configurationBackendUpdaterService.UpdateDocument("UtlServiceContracts.InstalledContracts", installedUtlServiceContracts)
                    .ConfigureAwait(false);
        }
        finally
        {
            // A failed document write marks the run failed even when every package was added,
            // because the backend and the installed-contracts record would then disagree.
            if (!updateInstalledUtlServiceContractsResult!.Success)
            {
                Logger.LogError(updateInstalledUtlServiceContractsResult.RelatedException, 
                    $"{nameof(UtlContractsUpdater)}> An error occured when trying to update document UtlServiceContracts.InstalledContracts.");
                success = false;
            }
        }

        return (installedPackages.ToArray(), success);
    }

    /// <summary>
    /// Maps one backend add result onto a PackageResult and, for Success or AlreadyExists, makes
    /// sure the installed-contracts XML lists the package's uid and major.minor version.
    /// </summary>
    private bool ProcessPackageDescriptionInternal(PackageDescriptionInternal package, AddPackageResult result, XElement installedUtlServiceContracts, out PackageResult packageResult)
    {
        var success = true;
        // Runs first for every status, so logging happens and an unrecognised status throws before
        // any XML is touched.
        var (status, errorInformation) = FromAddPackageResult(package, result);
        switch (result.Status)
        {
            case AddPackageStatus.Success:
            case AddPackageStatus.AlreadyExists:
            {
                // Ids are stored as hex text, so each one is parsed back to a uint before
                // comparing; two Service elements with the same Id make SingleOrDefault throw.
                var serviceElement = installedUtlServiceContracts.Elements("Service")
                    .SingleOrDefault(e => ConvertFromHex(e.Attribute("Id")?.Value) == package.Uid);
                // With no Service element yet, one is created; for example, Uid 255 with version
                // 1.2.3 becomes Id "0xFF" with a single Version "1.2".
                if (serviceElement == null)
                    installedUtlServiceContracts.Add(new XElement("Service",
                        new XAttribute("Id", ConvertToHex(package.Uid)),
                        new XAttribute("Name", package.Name),
                        new XElement("Version", package.Version.ToString(2))));
                else if (!serviceElement.Elements("Version").Any(e => e.Value == package.Version.ToString(2)))
                    serviceElement.Add(new XElement("Version", package.Version.ToString(2)));
                break;
            }

            // These statuses leave the XML unchanged and only make the method return false.
            case AddPackageStatus.NotFound:
            case AddPackageStatus.Throttled:
            case AddPackageStatus.UnknownError:
                success = false;
                break;
        }

        // PackageInstalled is true only for Success, so AlreadyExists is reported as Found but not
        // newly installed.
        packageResult = new PackageResult
        {
            Status = status, 
            Package = package.ToPackageDescription(), 
            PackageInstalled = result.Status == AddPackageStatus.Success, 
            PackageErrorInformation = errorInformation
        };
        return success;
    }

    /// <summary>
    /// Converts a backend add status into the availability status and error details reported to
    /// callers, and logs each non-success case.
    /// </summary>
    private (PackageAvailabilityStatus status, ErrorInformation? errorInformation) FromAddPackageResult(PackageDescriptionInternal package, AddPackageResult result)
    {
        switch (result.Status)
        {
            // Throttled is reported the same way as NotFound, with the backend message as the
            // error text.
            case AddPackageStatus.NotFound:
            case AddPackageStatus.Throttled:
                Logger.LogError($"{nameof(UtlContractsUpdater)}> The package {package} was not found when querying the remote server - URI: {package.PackageUri}");
                return (PackageAvailabilityStatus.NotFound, new ErrorInformation { ErrorMessage = result.Message });

            case AddPackageStatus.AlreadyExists:
                Logger.LogWarning($"{nameof(UtlContractsUpdater)}> The package {package} being added already exists in the database - ignoring.. - URI: {package.PackageUri}");
                return (PackageAvailabilityStatus.Found, null);
            case AddPackageStatus.UnknownError:
                Logger.LogError(result.RelatedException, $"{nameof(UtlContractsUpdater)}> An error occured when trying to install the package {package} - URI: {package.PackageUri}");
                return (PackageAvailabilityStatus.RemoteServerError, new ErrorInformation { ErrorMessage = result.Message, Exception = result.RelatedException });
            case AddPackageStatus.Success:
                return (PackageAvailabilityStatus.Found, null);
            // Any status outside the five handled values throws; inside InstallPackages the catch
            // there logs it as a failed package.
            default:
                throw new InvalidOperationException($"{result.Status} is not a valid value for {nameof(AddPackageResult.Status)}");
        }
    }

    /// <inheritdoc />
    public async Task<bool> IsUtlContractAvailableForDownload(uint serviceUid, Version version)
    {
        using var performanceLogging =
            PerformanceLogging.CreatePerformanceSensor(LoggerFactory, nameof(UtlContractsUpdater), "IsUtlContractAvailableForDownload(uint, Version)");
        // Matching uses MajorMinorEquals rather than the exact comparison that
        // EnsureUtlContractAvailability uses.
        return await IsUtlContractAvailableForDownload(package => package.Uid == serviceUid && package.Version.MajorMinorEquals(version))
            .ConfigureAwait(false);
    }

    /// <inheritdoc />
    public async Task<bool> IsUtlContractAvailableForDownload(string serviceName, Version version)
    {
        using var performanceLogging =
            PerformanceLogging.CreatePerformanceSensor(LoggerFactory, nameof(UtlContractsUpdater), "IsUtlContractAvailableForDownload(string, Version)");
        return await IsUtlContractAvailableForDownload(package => package.Name == serviceName && package.Version.MajorMinorEquals(version))
            .ConfigureAwait(false);
    }

    private async Task<bool> IsUtlContractAvailableForDownload(Predicate<PackageDescriptionInternal> selector)
    {
        var (packages, pcsQueryInformation) = await GetRemoteUtlServiceContracts().ConfigureAwait(false);
        // A failed remote query yields false instead of an exception, so callers cannot tell "not
        // offered" apart from "query failed".
        return pcsQueryInformation.QueryErrorInformation == null && Array.Exists(packages, selector);
    }

    /// <inheritdoc />
    public async Task<PackageUpdaterResult<PackageResult, PcsQueryInformation>> EnsureUtlContractAvailability(uint serviceUid, Version version)
    {
        using var performanceLogging =
            PerformanceLogging.CreatePerformanceSensor(LoggerFactory, nameof(UtlContractsUpdater), "EnsureUtlContractAvailability(uint, Version)");
        // A contract already installed is answered locally with no remote query; the name comes
        // from the resolver and AdditionalInformation stays unset.
        if (IsPackageInstalled(serviceUid, version))
            return new PackageUpdaterResult<PackageResult, PcsQueryInformation>
            {
                Result = new PackageResult
                {
                    Status = PackageAvailabilityStatus.Found,
                    Package = new PackageDescription { Name = utlServiceContractsResolver.GetServiceName(serviceUid), Version = version},
                    PackageInstalled = false
                },
                Succeeded = true
            };

        // The remote package must equal the requested version exactly through CompareTo, which is
        // stricter than the major.minor match in the availability checks.
        return await EnsureUtlContractAvailabilityInternal(package => package.Uid == serviceUid && package.Version.CompareTo(version) == 0).ConfigureAwait(false);
    }

    /// <inheritdoc />
    public async Task<PackageUpdaterResult<PackageResult, PcsQueryInformation>> EnsureUtlContractAvailability(string serviceName, Version version)
    {
        using var performanceLogging =
            PerformanceLogging.CreatePerformanceSensor(LoggerFactory, nameof(UtlContractsUpdater), "EnsureUtlContractAvailability(string, Version)");
        // A null uid means the resolver does not know the name, so the local check is skipped and
        // the remote list decides.
        var serviceUid = utlServiceContractsResolver.GetServiceUid(serviceName);
        if (serviceUid is not null && IsPackageInstalled(serviceUid.Value, version))
            return new PackageUpdaterResult<PackageResult, PcsQueryInformation>
            {
                Result = new PackageResult
                {
                    Status = PackageAvailabilityStatus.Found,
                    Package = new PackageDescription { Name = serviceName, Version = version },
                    PackageInstalled = false
                },
                Succeeded = true
            };

        // Same exact-version rule as the uid overload, matched on package name instead of uid.
        return await EnsureUtlContractAvailabilityInternal(package => package.Name == serviceName && package.Version.CompareTo(version)== 0).ConfigureAwait(false);
    }

    /// <summary>
    /// Finds one remote package matching the selector and installs it unless the resolver reports
    /// it as installed already.
    /// </summary>
    private async Task<PackageUpdaterResult<PackageResult, PcsQueryInformation>> EnsureUtlContractAvailabilityInternal(
        Predicate<PackageDescriptionInternal> selector)
    {
        var (utlServiceContractDescriptions, pcsQueryInformation) = await GetRemoteUtlServiceContracts().ConfigureAwait(false);
        if (pcsQueryInformation.QueryErrorInformation != null)
            return new PackageUpdaterResult<PackageResult, PcsQueryInformation>
            {
                Result = null,
                AdditionalInformation = pcsQueryInformation,
                Succeeded = false
            };

        // Array.Find returns the first match, so if several remote packages satisfy the selector
        // the earliest one in the list is used.
        var utlServiceContractDescription = Array.Find(utlServiceContractDescriptions, selector);
        // No matching remote package gives a NotFound result with a null Package and a failed run,
        // while the query information is still returned.
        if (utlServiceContractDescription == null)
            return new PackageUpdaterResult<PackageResult, PcsQueryInformation>
            {
                Result = new PackageResult
                {
                    Status = PackageAvailabilityStatus.NotFound, PackageInstalled = false, 
                    PackageErrorInformation = null, Package = null
                },
                AdditionalInformation = pcsQueryInformation,
                Succeeded = false
            };

        // Checked again because the name overload reaches this point without a local check when
        // the resolver has no uid for the name.
        if (IsPackageInstalled(utlServiceContractDescription.Uid, utlServiceContractDescription.Version))
            return new PackageUpdaterResult<PackageResult, PcsQueryInformation>
            {
                Result = new PackageResult
                {
                    Status = PackageAvailabilityStatus.Found, 
                    Package = utlServiceContractDescription.ToPackageDescription(),
                    PackageInstalled = false
                },
                AdditionalInformation = pcsQueryInformation,
                Succeeded = true
            };

        // A single package yields exactly one result unless processing threw, in which case the
        // result is null and the run is reported as failed.
        var (addPackageResults, success) = await InstallPackages([utlServiceContractDescription]).ConfigureAwait(false);
        return new PackageUpdaterResult<PackageResult, PcsQueryInformation>
        {
            Result = addPackageResults.SingleOrDefault(), Succeeded = success,
            AdditionalInformation = pcsQueryInformation
        };
    }

    /// <inheritdoc />
    public async Task<PackageUpdaterResult<PackageResult[], PcsQueryInformation>> EnsureUtlContractsAvailabilityForInstrument(uint genericModelUid,
        Version releasePackageVersion)
    {
        using var performanceLogging =
            PerformanceLogging.CreatePerformanceSensor(LoggerFactory, nameof(UtlContractsUpdater), nameof(this.EnsureUtlContractsAvailabilityForInstrument));
        // Local backend documents are tried first; the remote release packages are queried only
        // when the model or its document is missing locally.
        if (!TryGetSupportedUtlServiceContracts(genericModelUid, releasePackageVersion, out var utlServiceContractsFromReleasePackages))
        {
            var (supportedUtlServiceContracts, errorInformation) =
                await TryGetRemoteSupportedUtlServiceContracts(genericModelUid, releasePackageVersion).ConfigureAwait(false);
            utlServiceContractsFromReleasePackages = supportedUtlServiceContracts;
            // An empty list is treated as failure even if errorInformation is null, as happens
            // when the model lists no supported contracts.
            if (!utlServiceContractsFromReleasePackages.Any())
            {
                Logger.LogError($"{nameof(UtlContractsUpdater)}> Could not find supported service contracts for the generic model with uid: {genericModelUid} and version: {releasePackageVersion}");
                return new PackageUpdaterResult<PackageResult[], PcsQueryInformation>
                {
                    Result = Array.Empty<PackageResult>(),
                    AdditionalInformation = new PcsQueryInformation { QueryErrorInformation = errorInformation },
                    Succeeded = false
                };
            }
        }

        var (packageDescriptionInternals, pcsQueryInformation) = await GetRemoteUtlServiceContracts().ConfigureAwait(false);
        if (pcsQueryInformation.QueryErrorInformation != null)
            return new PackageUpdaterResult<PackageResult[], PcsQueryInformation>
            {
                Result = Array.Empty<PackageResult>(),
                AdditionalInformation = pcsQueryInformation,
                Succeeded = false
            };

        // Contracts the instrument supports that are not yet installed; the rest are reported as
        // Found at the end.
        var notInstalledPackages = utlServiceContractsFromReleasePackages.Where(p => !IsPackageInstalled(p.Uid, p.Version)).ToArray();
        var packages = notInstalledPackages.Select(supportedServiceContract =>
        {
            // Each supported contract is matched to a remote package by uid and major.minor
            // version, so the remote package may differ in build or revision.
            var package = Array.Find(packageDescriptionInternals,
                p => p.Uid == supportedServiceContract.Uid && p.Version.MajorMinorEquals(supportedServiceContract.Version));
            // Unmatched contracts get a placeholder with a null PackageUri and Found false, so
            // they are kept out of InstallPackages and reported as NotFound.
            return (Package: package ?? new PackageDescriptionInternal
            {
                Name = supportedServiceContract.Name, Uid = supportedServiceContract.Uid,
                Version = supportedServiceContract.Version, HearingDeviceType = supportedServiceContract.HearingDeviceType, PackageUri = null
            }, Found: package != null);
        }).ToArray();

        var (addPackageResults, success) = await InstallPackages(packages.Where(p => p.Found).Select(p => p.Package).ToArray()).ConfigureAwait(false);
        var notFoundPackages = packages.Where(p => !p.Found).Select(p => new PackageResult
        {
            Status = PackageAvailabilityStatus.NotFound, Package = p.Package.ToPackageDescription(), PackageInstalled = false,
            PackageErrorInformation = new ErrorInformation { ErrorMessage = "The package was not found in the remote server" }
        }).ToArray();
        // Results are ordered as install results, then not-found contracts, then already-installed
        // ones; a single not-found contract makes the run fail even when every install succeeded.
        return new PackageUpdaterResult<PackageResult[], PcsQueryInformation>
        {
            Result = addPackageResults
                .Concat(notFoundPackages)
                .Concat(utlServiceContractsFromReleasePackages.Except(notInstalledPackages)
                    .Select(p => new PackageResult
                    {
                        Package = p.ToPackageDescription(),
                        Status = PackageAvailabilityStatus.Found,
                        PackageInstalled = false
                    })).ToArray(),
            AdditionalInformation = pcsQueryInformation,
            Succeeded = success && !notFoundPackages.Any()
        };
    }

    /// <summary>
    /// Fetches every remote UTL contract package and builds the query information from the PCS
    /// configuration; on a query error the package list is replaced by an empty array.
    /// </summary>
    private async Task<(PackageDescriptionInternal[] packageDescriptions, PcsQueryInformation queryInformation)> GetRemoteUtlServiceContracts()
    {
        var (utlServicePackages, pcsConfiguration, pcsQueryInformation) = 
            await remotePackageProvider.GetAllUtlContracts().ConfigureAwait(false);
        // Callers judge success from QueryErrorInformation on this combined object, not from the
        // raw query information.
        var queryInformation = pcsConfiguration.ToQueryInformation(PcsArtifactProvider.PcsConfigurationSchemaVersion, pcsQueryInformation);

        // The lambda overload builds these strings only when debug logging is enabled.
        Logger.LogDebug(() =>$"{nameof(GetRemoteUtlServiceContracts)} > Query information: {queryInformation}");
        Logger.LogDebug(() => $"{nameof(GetRemoteUtlServiceContracts)} > Remote Packages: " + string.Join(Environment.NewLine, utlServicePackages));

        return pcsQueryInformation != null 
            ? ([], queryInformation) 
            : (utlServicePackages.ToArray(), queryInformation);
    }

    /// <summary>
    /// Reads the supported contracts from the locally stored GenericModel document for the release
    /// version, returning false if the model uid or its document is absent.
    /// </summary>
    private bool TryGetSupportedUtlServiceContracts(uint genericModelUid, Version releasePackageVersion,
        out PackageDescriptionInternal[]? utlServiceContractDescriptions)
    {
        var hardwareValuesDocument = documentRetrieval.RetrieveHardwareValuesDocument();
        // The Uid attribute is compared as decimal text, so uid 4660 must appear as "4660";
        // SingleOrDefault throws if two models share that uid.
        var hipcId = hardwareValuesDocument
            .Elements("HIPC.GenericModel")
            ?.SingleOrDefault(x => string.Equals(x.Attribute("Uid").Value, genericModelUid.ToString()))?.Attribute("Id").Value;
        if (hipcId == null)
        {
            utlServiceContractDescriptions = null;
            return false;
        }

        // The document name is built from the model's Id and the release version selects which
        // stored version to read; null means it is not held locally.
        var genericModel =
            configurationBackendReaderService.TryRetrieveDocument(hipcId.Parts(2) + ".GenericModel", releasePackageVersion);
        if(genericModel == null)
        {
            utlServiceContractDescriptions = null;
            return false;
        }
        utlServiceContractDescriptions = GetSupportedUtlServiceContractsByInstrument(genericModel);
        return true;
    }
    
    /// <summary>
    /// Falls back to the remote release packages: it finds the package for the model uid and
    /// major.minor version, downloads its GenericModel artifact and reads the supported contracts
    /// from it.
    /// </summary>
    private async Task<(PackageDescriptionInternal[] packageDescriptions, ErrorInformation? errorInformation)> TryGetRemoteSupportedUtlServiceContracts(
        uint genericModelUid, Version releasePackageVersion)
    {
        var (packages, _, errorInformation) = await remotePackageProvider.GetAllReleasePackages().ConfigureAwait(false);
        if (errorInformation != null)
            return (Array.Empty<PackageDescriptionInternal>(), errorInformation);
        
        // Without a match, FirstOrDefault yields a default tuple whose two parts are both null,
        // which the check below detects.
        var (descriptionInternal, brandingInformation) = packages
            .FirstOrDefault(x => x.packageInfo.Uid == genericModelUid && x.packageInfo.Version.MajorMinorEquals(releasePackageVersion));
        if (descriptionInternal == null && brandingInformation == null)
        {
            var message = $"{nameof(UtlContractsUpdater)}> Could not find a package for the generic model with uid: {genericModelUid} and version: {releasePackageVersion}";
            Logger.LogError(message);
            return (Array.Empty<PackageDescriptionInternal>(), new ErrorInformation { ErrorMessage = message });
        }

        // The artifact is fetched from the package URI combined with "GenericModel" as a package
        // request.
        var queryResult = await pcsQueryProvider
            .QueryPcs(descriptionInternal!.PackageUri.Combine("GenericModel"), RequestType.Package).ConfigureAwait(false);
        if (queryResult.Result != PcsResult.Success)
        {
            var message = $"{nameof(UtlContractsUpdater)}> Could not query the remote server for the generic model with uid: {genericModelUid} and version: {releasePackageVersion}: {queryResult}";
            Logger.LogError(message);
            return (Array.Empty<PackageDescriptionInternal>(), new ErrorInformation { ErrorMessage = message });
        }

        try
        {   
            // The response stream is disposed as soon as the XML has been loaded or has failed to
            // load.
            using var data = queryResult.Data;
            // ToArray inside the helper forces every contract to be built inside this try, so
            // malformed Id or Version attributes are caught here as well as XML parse errors.
            return (GetSupportedUtlServiceContractsByInstrument(XElement.Load(data)),null);
        }
        catch (Exception e)
        {
            var message = $"{nameof(UtlContractsUpdater)}> Could not parse the GenericModel artifact from PCS for the generic model with uid: {genericModelUid} and version: {releasePackageVersion}";
            Logger.LogError(e, message);
            return (Array.Empty<PackageDescriptionInternal>(), new ErrorInformation { ErrorMessage = message, Exception = e });
        }
    }

    /// <summary>
    /// Turns each UtlServiceContract under SupportedUtlServiceContracts into a description with a
    /// hex-parsed uid, the resolver's name and the full Version; a missing model or section gives
    /// an empty array.
    /// </summary>
    private PackageDescriptionInternal[] GetSupportedUtlServiceContractsByInstrument(XElement? genericModel)
    {
        var supportedUtlServiceContracts = genericModel
            ?.Element("SupportedUtlServiceContracts")
            ?.Elements("UtlServiceContract");

        return supportedUtlServiceContracts == null
            ? Array.Empty<PackageDescriptionInternal>()
            : supportedUtlServiceContracts.Select(x =>
            {
                // Ids are hex text such as "0xFF"; on the local path a malformed Id or Version
                // throws straight out to the caller because nothing there catches it.
                var uid = ConvertFromHex(x.Attribute("Id")!.Value);
                return new PackageDescriptionInternal
                {
                    Name = utlServiceContractsResolver.GetServiceName(uid)!, Uid = uid,
                    Version = new Version(x.Attribute("Version")!.Value)
                };
            }).ToArray();
    }

    private bool IsPackageInstalled(uint packageUid, Version version)
    {
        var result = utlServiceContractsResolver.IsUtlServiceContractInstalled(packageUid, version);

        return result;
    }

    private static string ConvertToHex(uint value)
    {
        // Formats as uppercase hex with a 0x prefix, for example 255 becomes "0xFF", the form
        // ConvertFromHex reads back.
        return $"0x{value:X}";
    }

    private static uint ConvertFromHex(string? value)
    {
        // Base-16 parsing accepts an optional 0x prefix, and a null string gives 0, so a Service
        // element without an Id matches uid 0.
        return Convert.ToUInt32(value, 16);
    }
}
