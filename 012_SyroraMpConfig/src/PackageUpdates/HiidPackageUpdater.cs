/*
 * Finds which remote HIID packages are missing from the recorded interface-version list, installs
 * them through the backend updater, and records each installed version in the
 * "Hiid.HiidInterfaceVersions" document. That document is loaded once into a cached XElement and
 * replaced whenever the updater raises DocumentUpdated for that id. Both install paths, the full
 * sweep and the single-version ensure, go through InstallPackage, which calls AddPackage and then
 * UpdateHiidInterfaceVersions; that step edits the cached element and writes it back. Local
 * presence is judged on major.minor only, while remote lookups compare the full Version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Syrora.MpConfig.Composition;
using Syrora.MpConfig.Core;
using Microsoft.Extensions.Logging;

namespace Syrora.MpConfig.PackageUpdates
{
    [Export(typeof(IHiidPackageUpdater),
        IsSingleton = true)]
    public class HiidPackageUpdater:IHiidPackageUpdater
    {
        private readonly IConfigurationBackendReaderService backendReaderService;
        private readonly IConfigurationBackendUpdaterService configurationBackendUpdaterService;
        private readonly IRemotePackageProvider remotePackageProvider;
        private readonly ILoggerFactory loggerFactory;
        /// <summary>
        /// Created on first use through the Logger property; stays null when no factory was given,
        /// which is why every log call uses ?.
        /// </summary>
        private ILogger logger;
        /// <summary>
        /// Null until the first HiidInterfaceVersions call or a matching DocumentUpdated event;
        /// every method reads this one instance, and UpdateHiidInterfaceVersions adds to it in
        /// place.
        /// </summary>
        private XElement hiidInterfaceVersionsCache;

        /// <summary>
        /// Logger
        /// </summary>
        private ILogger Logger => logger ??= loggerFactory?.CreateLogger<HiidPackageUpdater>();

        /// <summary>
        /// The logger factory is optional; the constructor also subscribes to DocumentUpdated, so
        /// the cache can change between any two calls.
        /// </summary>
        [ImportingConstructor]
        public HiidPackageUpdater(IConfigurationBackendReaderService backendReaderService, IConfigurationBackendUpdaterService configurationBackendUpdaterService,
            IRemotePackageProvider remotePackageProvider,
            [Instance(IsOptional = true)] ILoggerFactory loggerFactory = null)
        {
            this.backendReaderService = backendReaderService;
            this.remotePackageProvider = remotePackageProvider;
            this.configurationBackendUpdaterService = configurationBackendUpdaterService;
            this.loggerFactory = loggerFactory;

            //IMPORTANT: This is currently needed for the HCM as it manually can trigger a refresh of the cache.
            this.configurationBackendUpdaterService.DocumentUpdated += delegate (string documentId, Version version, XElement document)
            {
                // Events for any other document id leave the cache untouched.
                if (documentId == "Hiid.HiidInterfaceVersions")
                {
                    // Only the reference is swapped, so later lookups read the new element, and
                    // entries added to the old one are no longer seen.
                    hiidInterfaceVersionsCache = document;
                }
            };
        }

        /// <summary>
        /// Retrieves the hiid interface versions
        /// </summary>
        /// <returns></returns>
        private XElement HiidInterfaceVersions()
        {
            // Loads from the backend only while the cache is null; if RetrieveDocument returns
            // null, the next call tries again.
            return hiidInterfaceVersionsCache ??= backendReaderService.RetrieveDocument("Hiid.HiidInterfaceVersions");
        }

        /// <summary>
        /// Verifies if the provided interface version is already present in the config for a hearing device.
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        private bool HasVersion(Version version)
        {
            // ToString(2) keeps major.minor, e.g. Version 3.1.7 gives "3.1" and matches an entry
            // with Version="3.1"; entries without the attribute never match.
            return HiidInterfaceVersions().Elements("HiidInterfaceVersion").Any(e =>
                e.Attribute("Version")?.Value == version.ToString(2));
        }

        /// <summary>
        /// Returns hiid packages available for download on GSA<br></br>
        /// Method implicitly verifies if a package is already installed
        /// </summary>
        /// <returns>An enumerator containing packages available to download</returns>
        public async Task<PackageUpdaterResult<PackageResult[], PcsQueryInformation>> CheckForHiidPackageUpdates()
        {
            using IDisposable _ = loggerFactory?.CreatePerformanceSensor(nameof(HiidPackageUpdater), nameof(CheckForHiidPackageUpdates));
            (var packages, PcsConfiguration pcsConfigurationResult, ErrorInformation pcsErrorInformation) = await remotePackageProvider.GetAllHiidPackages().ConfigureAwait(false);

            // Starts as failed with an empty array; the PCS query information is filled in before
            // the error check, so callers get it on every return.
            var packageInstallationResult = new PackageUpdaterResult<PackageResult[], PcsQueryInformation>
            {
                Result = Array.Empty<PackageResult>(),
                AdditionalInformation = pcsConfigurationResult.ToQueryInformation(PcsArtifactProvider.PcsConfigurationSchemaVersion, pcsErrorInformation),
                Succeeded = false
            };

            // On a PCS query error nothing is installed, and the empty, failed result is returned.
            if (pcsErrorInformation is not null)
            {
                return packageInstallationResult;
            }

            // Materialised before the loop, so versions recorded during installation do not change
            // which packages are tried.
            var packagesToUpdate = packages.Where(p => !HasVersion(p.Version)).ToArray();
            Logger?.LogInformation(packagesToUpdate.Any() ? $"PCS> HIID package(s) available for download: {string.Join("and", packagesToUpdate.Select(x => x.ToPackageDescription().ToString()))}" : "PCS> No HIID packages to update");

            var installResults = new List<PackageResult>();
            // Installs run one after another, each awaited, because each one rewrites the shared
            // cached document.
            foreach (var package in packagesToUpdate)
            {
                (PackageAvailabilityStatus status, ErrorInformation errInfo) = await
                    InstallPackage(package.ToPackageDescription())
                        .ConfigureAwait(false);

                installResults.Add(new PackageResult
                {
                    Package = package.ToPackageDescription(),
                    PackageErrorInformation = errInfo,
                    Status = status,
                    PackageInstalled = status == PackageAvailabilityStatus.Installed
                });
            }

            // Packages that were already recorded are reported as Installed with PackageInstalled
            // false, so callers can tell them apart from those installed by this call.
            var result = installResults.Union(packages.Except(packagesToUpdate).Select(p => new PackageResult
                {
                    Package = p.ToPackageDescription(),
                    Status = PackageAvailabilityStatus.Installed,
                    PackageInstalled = false
                })
            );

            packageInstallationResult.Result = result.ToArray();
            // Only the attempted installs count; with nothing to install, TrueForAll on the empty
            // list yields true.
            packageInstallationResult.Succeeded = installResults.TrueForAll(r => r.Status == PackageAvailabilityStatus.Installed);
            return packageInstallationResult;
        }

        /// <summary>
        /// Queries GSA for the hiid version to check if it is available for download
        /// </summary>
        /// <param name="hiidVersion"></param>
        /// <returns>True if the package is available, false if not</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public async Task<bool> IsHiidPackageAvailableForDownload(Version hiidVersion)
        {
            using IDisposable _ = loggerFactory?.CreatePerformanceSensor(nameof(HiidPackageUpdater), nameof(IsHiidPackageAvailableForDownload));
            // Checked before any remote call is made.
            if (hiidVersion == null) throw new ArgumentNullException(nameof(hiidVersion));

            (var packages, var _, var _) = await remotePackageProvider.GetAllHiidPackages().ConfigureAwait(false);
            // Exact Version equality, so 3.1 does not match 3.1.0, whose Build is 0 rather than
            // -1.
            return packages.Any(p => p.Version == hiidVersion);
        }

        /// <summary>
        /// Verifies if a HIID-part is available, if not available then it queries that source for the new part and configures the backend system accordingly .
        /// </summary>
        /// <param name="hiidVersion">The hiid version to verify</param>
        /// <returns>The result of the HIID installation</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public async Task<PackageUpdaterResult<PackageResult, PcsQueryInformation>> EnsureHiidPackageAvailability(Version hiidVersion)
        {
            using IDisposable _ = loggerFactory?.CreatePerformanceSensor(nameof(HiidPackageUpdater), nameof(EnsureHiidPackageAvailability));
            if (hiidVersion == null) throw new ArgumentNullException(nameof(hiidVersion));

            // Preset failed result named "Hiid" with the requested version; the early returns hand
            // it back with only Status and error fields set.
            var availabilityResult = new PackageUpdaterResult<PackageResult, PcsQueryInformation>
            {
                Result = new PackageResult
                {
                    Package = new PackageDescription
                    {
                        Name = "Hiid",
                        Version = hiidVersion
                    },
                    PackageInstalled = false
                },
                AdditionalInformation = new PcsQueryInformation(),
                Succeeded = false
            };

            // Answered from the local document alone with no remote query, so
            // AdditionalInformation stays an empty PcsQueryInformation.
            if (this.HasVersion(hiidVersion))
            {
                availabilityResult.Result.Status = PackageAvailabilityStatus.Installed;
                availabilityResult.Succeeded = true;
                return availabilityResult;
            }

            (var packages, PcsConfiguration pcsConfiguration, ErrorInformation pcsErrorInformation) = await remotePackageProvider.GetAllHiidPackages().ConfigureAwait(false);
            // Filled in before the error check, so the error and not-found returns both carry the
            // PCS query details.
            availabilityResult.AdditionalInformation = pcsConfiguration.ToQueryInformation(PcsArtifactProvider.PcsConfigurationSchemaVersion, pcsErrorInformation);

            if (pcsErrorInformation is not null)
            {
                // On a query error, the details stay in AdditionalInformation and
                // PackageErrorInformation is left unset.
                availabilityResult.Result.Status = PackageAvailabilityStatus.Error;
                return availabilityResult;
            }

            // SingleOrDefault throws if more than one remote package has exactly this version.
            PackageDescriptionInternal package = packages.SingleOrDefault(p => p.Version == hiidVersion);
            if (package == null)
            {
                availabilityResult.Result.Status = PackageAvailabilityStatus.NotFound;
                availabilityResult.Result.PackageErrorInformation = new ErrorInformation { ErrorMessage = $"The HIID package version {hiidVersion} was not found in the configuration" };
                return availabilityResult;
            }

            //Install new version//
            (PackageAvailabilityStatus status, ErrorInformation errInfo) =
                await InstallPackage(package.ToPackageDescription())
                    .ConfigureAwait(false);

            // Replaces the preset result, so Name and PackageUri now come from the remote package
            // description.
            availabilityResult.Result = new PackageResult { Package = package.ToPackageDescription(), Status = status, PackageErrorInformation = errInfo, PackageInstalled = status == PackageAvailabilityStatus.Installed };
            availabilityResult.Succeeded = status == PackageAvailabilityStatus.Installed;

            return availabilityResult;
        }

        /// <summary>
        /// Maps the backend's AddPackageStatus to an availability status and error; only Ok and
        /// PackageAlreadyExist go on to record the version.
        /// </summary>
        private async Task<(PackageAvailabilityStatus status, ErrorInformation errInfo)> InstallPackage(PackageDescription package)
        {
            AddPackageResult addPackageResult = await configurationBackendUpdaterService.AddPackage(package.PackageUri).ConfigureAwait(false);
            switch (addPackageResult.Status)
            {
                //Unable to download package from the server
                case AddPackageStatus.UnableToDownload:
                // Throttled falls through to the same NotFound handling as a failed download and
                // returns the backend's message.
                case AddPackageStatus.Throttled:
                    Logger?.LogError($"PCS> The package {package} was not found when querying the remote server - URI: {package.PackageUri}");
                    return (PackageAvailabilityStatus.NotFound, new ErrorInformation { ErrorMessage = addPackageResult.Message });
                case AddPackageStatus.Ok:
                // A package already in the database still gets its version recorded, so the
                // document catches up with the database.
                case AddPackageStatus.PackageAlreadyExist:
                    if (addPackageResult.Status == AddPackageStatus.PackageAlreadyExist)
                    {
                        Logger?.LogWarning($"PCS> The package {package} being added already exists in the database - ignoring.. - URI: {package.PackageUri}");
                    }
                    //Recording the installed package in the HiidInterfaceVersions document//
                    UpdateResult result = await this.UpdateHiidInterfaceVersions(package.Version).ConfigureAwait(false);
                    // The package only counts as Installed once the interface-version document has
                    // been written.
                    if (result.Success)
                    {
                        Logger?.LogInformation($"PCS> Successfully installed new package {package} - URI: {package.PackageUri}");
                        return (PackageAvailabilityStatus.Installed, null);
                    }
                    string errMsg = $"An error occured when trying to update HiidInterfaceVersions with the package: {package} - URI: {package.PackageUri}";
                    Logger?.LogError(result.RelatedException, $"PCS> {errMsg}");
                    // The package is in the backend, but its version is not recorded, so the
                    // status is Error and the write's exception is passed along.
                    return (PackageAvailabilityStatus.Error, new ErrorInformation { ErrorMessage = errMsg, Exception = result.RelatedException });
                //Something else happened//
                case AddPackageStatus.Error:
                    Logger?.LogError(addPackageResult.RelatedException, $"PCS> An error occured when trying to install the package {package} - URI: {package.PackageUri}");
                    return (PackageAvailabilityStatus.Error, new ErrorInformation { ErrorMessage = addPackageResult.Message, Exception = addPackageResult.RelatedException });
                // Throws for any status value not listed above.
                default:
                    throw new InvalidOperationException($"{addPackageResult.Status} is not a valid value for {nameof(addPackageResult.Status)}");
            }
        }

        /// <summary>
        /// Adds the hiid version to the HiidInterfaceVersions element in the configuration backend
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        private async Task<UpdateResult> UpdateHiidInterfaceVersions(Version version)
        {
            // Stays null when the version was already listed, so a failed write then removes
            // nothing.
            XElement addedVersion = null;
            // The same major.minor match as HasVersion, so 3.1.7 is not added when "3.1" is
            // present.
            if (!HiidInterfaceVersions().Elements("HiidInterfaceVersion").
                Where(e => e.Attribute("Version")?.Value == version.ToString(2))
                .Any())
            {
                // The cached element is changed in place; the new entry is taken out again
                // when the write below fails.
                addedVersion = new XElement("HiidInterfaceVersion",
                    new XAttribute("Version", version.ToString(2)));
                // The cache is non-null at this point, so this returns the same element that was
                // just searched.
                HiidInterfaceVersions().Add(addedVersion);
            }
            // The whole document is written even when no entry was added.
            UpdateResult result = await configurationBackendUpdaterService.UpdateDocument("Hiid.HiidInterfaceVersions", this.HiidInterfaceVersions())
                .ConfigureAwait(false);
            // The Parent check skips removal if the entry has already been detached from its
            // element.
            if (!result.Success && addedVersion?.Parent != null)
            {
                addedVersion.Remove();
            }
            return result;
        }
    }
}
