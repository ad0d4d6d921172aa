/*
 * Checks whether the release packages listed by the remote package provider are already present in
 * the local configuration backend, and installs the ones that are missing. Each public entry point
 * first fetches the package list from remotePackageProvider. It then compares each package with a
 * cached FullPortfolio XML document by generic model name and major/minor version. Packages that
 * are missing from the portfolio, or whose branding entries are incomplete, go through
 * InstallPackage. InstallPackage adds the package to the backend, merges its hardware values into
 * the shared HardwareValues document and writes GenericModel, InternalInstrumentModel and
 * ReleasePackage entries into the cached FullPortfolio before saving it. The UpdateLevel attribute
 * on that same cached document is cleared before a single-package install, and after a full check
 * it is set to the provider's level only when every needed install succeeded.
 */
using Syrora.MpConfig.Composition;
using Syrora.MpConfig.Core;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Syrora.MpConfig.PackageUpdates
{
    /// <summary>
    /// Registered as a singleton export, so the cached FullPortfolio and the DocumentUpdated
    /// handler belong to one shared instance.
    /// </summary>
    [Export(typeof(IReleasePackageUpdater), IsSingleton = true)]
    public class ReleasePackageUpdater : IReleasePackageUpdater
    {
        /// <summary>
        /// Created lazily by Logger; it stays null when no factory was supplied, which is why every
        /// log call uses Logger?.
        /// </summary>
        ILogger logger;
        /// <summary>
        /// One XElement that UpdateFullPortfolio and SetUpdateLevel read and change in place before
        /// saving it back; the DocumentUpdated handler replaces it whenever the backend reports a
        /// new FullPortfolio document.
        /// </summary>
        XElement fullPortfolioCache;

        private readonly IConfigurationBackendReaderService backendReaderService;
        private readonly IConfigurationBackendUpdaterService configurationBackendUpdaterService;
        private readonly IRemotePackageProvider remotePackageProvider;
        /// <summary>
        /// Optional import, so it may be null; both the lazy logger and the performance sensors
        /// then evaluate to null.
        /// </summary>
        private readonly ILoggerFactory loggerFactory;

        /// <summary>
        /// Returns an instance of ILogger
        /// </summary>
        private ILogger Logger =>
            logger ?? (logger = loggerFactory?.CreateLogger<ReleasePackageUpdater>());

        // keep a cache of the full portfolio, so we dont have to get it from the current configuration every time we want to query the content
        // especially useful when checking all packages on the Pcs, so we don't have to redownload it in the middle
        private XElement FullPortfolio => fullPortfolioCache ?? (fullPortfolioCache = backendReaderService.RetrieveDocument("HearingSystemConfiguration.FullPortfolio"));

        /// <summary>
        /// Stores the services and subscribes to DocumentUpdated, so that later reads of
        /// FullPortfolio see documents written through the updater service instead of a stale copy.
        /// </summary>
        [ImportingConstructor]
        public ReleasePackageUpdater(IConfigurationBackendReaderService backendReaderService, IConfigurationBackendUpdaterService configurationBackendUpdaterService, IRemotePackageProvider remotePackageProvider, [Instance(IsOptional = true)] ILoggerFactory loggerFactory = null)
        {
            this.backendReaderService = backendReaderService;
            this.configurationBackendUpdaterService = configurationBackendUpdaterService;
            this.remotePackageProvider = remotePackageProvider;
            this.loggerFactory = loggerFactory;

            // Only the FullPortfolio document id replaces the cache; updates to any other
            // document, such as HardwareValues, are ignored here.
            this.configurationBackendUpdaterService.DocumentUpdated += (docId, ver, doc) =>
            {
                if (docId == "HearingSystemConfiguration.FullPortfolio")
                {
                    fullPortfolioCache = doc;
                }
            };
        }

        /// <summary>
        /// Returns true when the provider lists a package whose Uid equals genericModelUid and
        /// whose version matches on major and minor only, so 2.3.0 and 2.3.7 count as equal; the
        /// local portfolio is not consulted.
        /// </summary>
        public async Task<bool> IsReleasePackageAvailableForDownload(uint genericModelUid, Version releasePackageVersion)
        {
            // The using declaration disposes the sensor when the method returns; a null sensor
            // from a missing factory is allowed by using.
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor("ReleasePackageUpdater", "IsReleasePackageAvailableForDownload");

            if (releasePackageVersion is null)
            {
                throw new ArgumentNullException(nameof(releasePackageVersion));
            }
            // The provider's error value is discarded here; a null package list makes the Any
            // expression null, and the == true comparison turns that into false.
            var (packages, _, _) = await remotePackageProvider.GetAllReleasePackages().ConfigureAwait(false);
            return packages?.Any(x => x.packageInfo.Uid == genericModelUid && MajorMinorEquals(x.packageInfo.Version, releasePackageVersion)) == true;
        }

        /// <summary>
        /// Makes one package available: it looks up the package by uid and major/minor, returns
        /// early if the portfolio already lists it with all its branding entries, and otherwise
        /// clears the update level and runs InstallPackage. Succeeded is true only when the final
        /// status is Available.
        /// </summary>
        public async Task<PackageUpdaterResult<PackageResult, ConfigurationQueryInformation>> EnsureReleasePackageAvailability(uint genericModelUid, Version releasePackageVersion)
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor("ReleasePackageUpdater", "EnsureReleasePackageAvailability");

            if (releasePackageVersion is null)
            {
                throw new ArgumentNullException(nameof(releasePackageVersion));
            }

            var (packages, configuration, error) = await remotePackageProvider.GetAllReleasePackages().ConfigureAwait(false);

            // The default result is NotFound and not succeeded, so each early return below
            // replaces only what differs; the uid is used as the package name because no matching
            // package has been found yet.
            var availabilityResult = new PackageUpdaterResult<PackageResult, ConfigurationQueryInformation>
            {
                Result = new PackageResult
                {
                    Package = new PackageDescription { Name = genericModelUid.ToString(), Version = releasePackageVersion },
                    PackageInstalled = false,
                    Status = PackageAvailabilityStatus.NotFound
                },
                AdditionalInformation = configuration.ToConfigurationQueryInformation(PcsArtifactProvider.PcsConfigurationSchemaVersion, error),
                Succeeded = false
            };

            // an error occured during the retrieval of the configuration
            if (!(error is null))
            {
                // A retrieval error is reported as UnkownError; the error itself travels in
                // AdditionalInformation, which was built from it above.
                availabilityResult.Result.Status = PackageAvailabilityStatus.UnkownError;
                return availabilityResult;
            }

            var matchingPackages = packages.Where(x => x.packageInfo.Uid == genericModelUid && MajorMinorEquals(x.packageInfo.Version, releasePackageVersion)).ToArray();
            // No package for this uid and major/minor means the default NotFound result is
            // returned unchanged.
            if (matchingPackages.Length == 0)
            {
                return availabilityResult;
            }

            var availablePackage = matchingPackages.First();
            // Two or more matches cannot be told apart, so nothing is installed; the result
            // describes the first match and carries the error message.
            if (matchingPackages.Length > 1)
            {
                var errorMessage = $"Multiple packages found for the same GenericModel '{genericModelUid}' and ReleasePackageVersion '{releasePackageVersion}'";

                Logger?.LogError($"PCS> " + errorMessage);

                availabilityResult.Result = new PackageResult
                {
                    Package = availablePackage.packageInfo.ToPackageDescription(),
                    PackageInstalled = false,
                    Status = PackageAvailabilityStatus.UnkownError,
                    PackageErrorInformation = new ErrorInformation { ErrorMessage = errorMessage }
                };
                return availabilityResult;
            }

            // Both the portfolio entry and every branding entry must be present for an early
            // Available result; PackageInstalled stays false because this call installed nothing.
            if (FullPortfolioHasPackage(availablePackage.packageInfo.Name, releasePackageVersion))
            {
                // if the branding information is not up to date, consider the package unavailable (we need to reinstall it so that new the branding information is used)
                if (BrandingInformationUpToDate(availablePackage.packageInfo.Name, releasePackageVersion, availablePackage.brandingInfo))
                {
                    availabilityResult.Result = new PackageResult
                    {
                        Package = availablePackage.packageInfo.ToPackageDescription(),
                        Status = PackageAvailabilityStatus.Available,
                        PackageInstalled = false
                    };
                    availabilityResult.Succeeded = true;

                    return availabilityResult;
                }
            }

            // there is an actual package available for this GM and RP version
            // reset the update level before updating the full portfolio
            var updateLevelSet = await SetUpdateLevel(string.Empty).ConfigureAwait(false);
            // The cleared level is saved through UpdateDocument before anything is installed; if
            // that write fails, the method returns UnkownError with its exception and
            // InstallPackage never runs.
            if (!updateLevelSet.Success)
            {
                availabilityResult.Result = new PackageResult
                {
                    Package = availablePackage.packageInfo.ToPackageDescription(),
                    Status = PackageAvailabilityStatus.UnkownError,
                    PackageInstalled = false,
                    PackageErrorInformation = new ErrorInformation { Exception = updateLevelSet.RelatedException }
                };
                return availabilityResult;
            }

            // get the branding info that corresponds to this package
            var (updatedOrInstalled, error2) = await InstallPackage(availablePackage.packageInfo, availablePackage.brandingInfo).ConfigureAwait(false);

            // NotFound from a Missing or Throttled add and UnkownError from any other failure both
            // leave PackageInstalled and Succeeded false.
            availabilityResult.Result = new PackageResult
            {
                Package = availablePackage.packageInfo.ToPackageDescription(),
                Status = updatedOrInstalled,
                PackageInstalled = updatedOrInstalled == PackageAvailabilityStatus.Available,
                PackageErrorInformation = error2
            };
            availabilityResult.Succeeded = updatedOrInstalled == PackageAvailabilityStatus.Available;

            return availabilityResult;
        }

        /// <summary>
        /// Brings the backend database and the portfolio into line for one package and returns the
        /// resulting status with any error. If the package is in both, it follows the AlreadyExists
        /// path and only the portfolio entries are refreshed. If it is in the database but not the
        /// portfolio, it is removed and added again. If it is not in the database, it is added.
        /// </summary>
        private async Task<(PackageAvailabilityStatus newStatus, ErrorInformation error)> InstallPackage(PackageDescriptionInternal package, BrandingInformation[] brandingInfo)
        {
            // The portfolio check compares major and minor only, while HasPackage receives the
            // exact version.
            var isInFullPortfolio = FullPortfolioHasPackage(package.Name, package.Version);

            // The same empty third argument is passed to RemovePackage below, so both calls
            // address the same database entry.
            var isInDatabase = configurationBackendUpdaterService.HasPackage(package.Name, package.Version, string.Empty);

            Logger?.LogInformation(isInFullPortfolio && isInDatabase ? "PCS> No package to update" : $"PCS> Release package available for download: {package}");

            // The package no longer exists, but is still in the database. Remove it, so the library does not expect
            // it to exist (updating it can result in failing, as it is tries to use a nonexisting package file).
            // If the package is still in the database, but is present again with the same version as the file system,
            // the integrity check ensures that the package is valid (or we just removed it)
            if (!isInFullPortfolio && isInDatabase)
            {
                // After removal the package counts as absent, so the AddPackage branch below
                // downloads it again from PackageUri.
                configurationBackendUpdaterService.RemovePackage(package.Name, package.Version, string.Empty);
                isInDatabase = false;
            }

            // if the package does not exist yet in the database, add it
            AddPackageResult addResult;

            if (isInDatabase)
            {
                // An existing database entry is treated like an AlreadyExists add result, which
                // skips the hardware merge but still runs the portfolio update.
                addResult = new AddPackageResult { Status = AddPackageStatus.AlreadyExists };
            }
            else
            {
                addResult = await configurationBackendUpdaterService.AddPackage(package.PackageUri).ConfigureAwait(false);
            }

            switch (addResult.Status)
            {
                // A Missing or Throttled result is returned without touching the portfolio, and it is reported
                // as NotFound rather than as an error.
                case AddPackageStatus.Missing:
                case AddPackageStatus.Throttled:
                    // can happen if we get some stale informations from the cache. Not necessarily an error really
                    Logger?.LogError($"PCS> The package {package} was not found when querying the remote server - URI: {package.PackageUri}");
                    return (PackageAvailabilityStatus.NotFound, new ErrorInformation { ErrorMessage = addResult.Message });
                case AddPackageStatus.Added:
                case AddPackageStatus.AlreadyExists:
                    // Exceptions from the backend calls or the XML handling below, such as a
                    // malformed ReleasePackageVersion string or duplicate Id values hitting
                    // SingleOrDefault, are caught and turned into UnkownError.
                    try
                    {
                        if (addResult.Status == AddPackageStatus.AlreadyExists)
                        {
                            Logger?.LogWarning($"PCS> The package being added {package}, already exists in the database - URI: {package.PackageUri}");
                        }

                        // Hardware values are merged only for a freshly added package; the
                        // AlreadyExists path leaves HardwareValues untouched.
                        if (addResult.Status == AddPackageStatus.Added)
                        {
                            var hardwareValuesResult = await UpdateHardwareValues(package).ConfigureAwait(false);
                            if (!hardwareValuesResult.Success)
                            {
                                var hardwareErrorMessage = $"An error occured when trying to update HardwareValues with the package: {package} - URI: {package.PackageUri}";
                                Logger?.LogError("PCS> " + hardwareErrorMessage, hardwareValuesResult.RelatedException);
                                return (PackageAvailabilityStatus.UnkownError, new ErrorInformation { ErrorMessage = hardwareErrorMessage, Exception = hardwareValuesResult.RelatedException });
                            }
                        }

                        Logger?.LogInformation($"PCS> Updating branding information for '{package.Name}({package.Version})'.");
                        // This runs for both Added and AlreadyExists, which is how branding
                        // entries for a package that is already installed get added.
                        var fullportfolioResult = await UpdateFullPortfolio(package, brandingInfo).ConfigureAwait(false);
                        if (!fullportfolioResult.Success)
                        {
                            var errorMessage = $"An error occured when trying to update FullPortfolio with the package: {package} - URI: {package.PackageUri}";
                            Logger?.LogError("PCS> " + errorMessage, fullportfolioResult.RelatedException);
                            return (PackageAvailabilityStatus.UnkownError, new ErrorInformation { ErrorMessage = errorMessage, Exception = fullportfolioResult.RelatedException });
                        }

                        Logger?.LogInformation($"PCS> Successfully installed new package {package} - URI: {package.PackageUri}");

                        return (PackageAvailabilityStatus.Available, null);
                    }
                    catch (Exception e)
                    {
                        Logger?.LogError($"PCS> An exception occured when trying to install the package {package} - URI: {package.PackageUri}", e);
                        return (PackageAvailabilityStatus.UnkownError, new ErrorInformation { Exception = e });
                    }

                // A failed add leaves both the HardwareValues and FullPortfolio documents
                // untouched and passes the add result's message and exception on.
                case AddPackageStatus.Failed:
                    Logger?.LogError($"PCS> An error occured when trying to install the package {package} - URI: {package.PackageUri}", addResult.RelatedException);
                    return (PackageAvailabilityStatus.UnkownError, new ErrorInformation { ErrorMessage = addResult.Message, Exception = addResult.RelatedException });
                // Any other status value throws; this sits outside the try above, so the exception
                // reaches the caller.
                default:
                    throw new InvalidOperationException($"{addResult.Status} is not a valid value for {nameof(addResult.Status)}");
            }
        }

        /// <summary>
        /// Reads the global HardwareValues document and the package's own
        /// "&lt;Name&gt;.HardwareValues" document at the package version, unions their child
        /// elements by Id and saves the result as the new global document.
        /// </summary>
        private async Task<UpdateResult> UpdateHardwareValues(PackageDescriptionInternal package)
        {
            var fullHardValue = backendReaderService.RetrieveDocument("HearingSystemConfiguration.HardwareValues");

            var packageHwValue = backendReaderService.RetrieveDocument(package.Name + ".HardwareValues", package.Version);

            // manage multiple package add it only once
            var updatedHw = new XElement("HardwareValues", fullHardValue.Elements().Union(packageHwValue.Elements(), new HardwareValuesComparer()));

            return await configurationBackendUpdaterService.UpdateDocument("HearingSystemConfiguration.HardwareValues", updatedHw).ConfigureAwait(false);
        }

        /// <summary>
        /// Adds missing GenericModel, InternalInstrumentModel and ReleasePackage elements to the
        /// cached portfolio in place. The document is saved only when at least one ReleasePackage
        /// element was added.
        /// </summary>
        private async Task<UpdateResult> UpdateFullPortfolio(PackageDescriptionInternal package, IEnumerable<BrandingInformation> brandingInformation)
        {
            Logger?.LogInformation($"PCS> Updating FullPortfolio - URI: {package.PackageUri}");

            // changes to full protfolio happen if the package is not already installed or if branding information is missing (brand added after package install)
            var documentNeedsUpdate = false;

            // SingleOrDefault throws when two GenericModel elements share this Id;
            // InstallPackage's catch turns that into UnkownError.
            var matchingGenericModel = FullPortfolio.Elements("GenericModel").SingleOrDefault(e => e.Attribute("Id").Value == "HIPC.GenericModel." + package.Name);
            if (matchingGenericModel is null)
            {
                // Adding a new GenericModel does not set documentNeedsUpdate by itself; it is
                // saved only together with a new ReleasePackage below.
                matchingGenericModel = new XElement("GenericModel",
                    new XAttribute("Id", "HIPC.GenericModel." + package.Name),
                    new XAttribute("HearingDeviceType", package.HearingDeviceType));

                FullPortfolio.Add(matchingGenericModel);

                Logger?.LogInformation($"PCS> Attempting to update portfolio for '{package.Name}'({package.Version}), adding new generic model in FullPortfolio");
            }

            // reuse the release package version already listed for this major/minor version, if any
            var installedPackageVersionAttribute = matchingGenericModel.Elements("InternalInstrumentModel").Elements("ReleasePackage").Attributes("ReleasePackageVersion").FirstOrDefault(rpv => MajorMinorEquals(new Version(rpv.Value), package.Version));
            // Reuses an exact version string already listed under this model for the same
            // major/minor. For example, if the portfolio holds 3.1.2 and the package is 3.1.5, new
            // entries get 3.1.2, so each model keeps one version per major/minor. Otherwise the
            // package's own version is used.
            var installedPackageVersion = installedPackageVersionAttribute is null ? package.Version : new Version(installedPackageVersionAttribute.Value);

            foreach (var bi in brandingInformation)
            {
                // The InternalInstrumentModel is the unique part of the iimId
                var iimId = "HIPC.InternalInstrumentModel." + bi.InternalInstrumentModel;

                // An existing InternalInstrumentModel is matched by Id alone, so its Uid, brand
                // and family children are left as they are even if the branding data differs.
                var iim = matchingGenericModel.Elements("InternalInstrumentModel").SingleOrDefault(e => e.Attribute("Id").Value == iimId);
                if (iim is null)
                {
                    iim = new XElement("InternalInstrumentModel",
                        new XAttribute("Id", "HIPC.InternalInstrumentModel." + bi.InternalInstrumentModel),
                        new XAttribute("Uid", bi.InternalInstrumentModelUid),
                        new XElement("InternalInstrumentBrand",
                            new XAttribute("Id", "HIPC.InternalInstrumentBrand." + bi.InternalInstrumentBrand),
                            new XAttribute("Uid", bi.InternalInstrumentBrandUid)),
                        new XElement("InternalInstrumentFamily",
                            new XAttribute("Id", "HIPC.InternalInstrumentFamily." + bi.InternalInstrumentFamily)));

                    matchingGenericModel.Add(iim);

                    Logger?.LogInformation($"PCS> Attempting to update portfolio for the InternalInstrumentModel:'{bi.InternalInstrumentModel}', adding new internal instrument model as an entry under the GM:'{package.Name}' in FullPortfolio");
                }

                // The check compares major/minor, so running this again for the same package does
                // not add a second ReleasePackage element.
                if (!iim.Elements("ReleasePackage").Any(rp => MajorMinorEquals(new Version(rp.Attribute("ReleasePackageVersion").Value), installedPackageVersion)))
                {
                    iim.Add(new XElement("ReleasePackage", new XAttribute("ReleasePackageVersion", installedPackageVersion)));
                    Logger?.LogInformation($"PCS> Attempting to update portfolio for the InternalInstrumentModel:'{bi.InternalInstrumentModel}', adding new release package version '{package.Version} in FullPortfolio");

                    documentNeedsUpdate = true;
                }
            }

            if (documentNeedsUpdate)
            {
                // The whole cached document is written, including any earlier in-memory change
                // such as an UpdateLevel set by SetUpdateLevel.
                return await configurationBackendUpdaterService.UpdateDocument("HearingSystemConfiguration.FullPortfolio", FullPortfolio).ConfigureAwait(false);
            }
            // With an empty branding list or no new ReleasePackage entries, this reports success
            // without any backend write.
            return new UpdateResult { Success = true };
        }

        /// <summary>
        /// True when the GenericModel with Id "HIPC.GenericModel.&lt;name&gt;" has any
        /// InternalInstrumentModel listing a ReleasePackage with the same major/minor; branding
        /// completeness is checked separately.
        /// </summary>
        private bool FullPortfolioHasPackage(string genericModel, Version version)
        {
            // is the package already in database?
            var matchingGenericModel = FullPortfolio.Elements("GenericModel").SingleOrDefault(gm => gm.Attribute("Id").Value == "HIPC.GenericModel." + genericModel);
            if (matchingGenericModel is null)
            {
                return false;
            }

            return matchingGenericModel.Elements("InternalInstrumentModel").Any(iim => iim.Elements("ReleasePackage").Any(rp => MajorMinorEquals(new Version(rp.Attribute("ReleasePackageVersion").Value), version)));
        }

        /// <summary>
        /// True only when every branding entry has an InternalInstrumentModel with its Id under
        /// this model that lists a matching ReleasePackage. With an empty branding list, All
        /// returns true as soon as the GenericModel exists.
        /// </summary>
        private bool BrandingInformationUpToDate(string genericModel, Version version, IEnumerable<BrandingInformation> brandingInformation)
        {
            // is the package already in database?
            var matchingGenericModel = FullPortfolio.Elements("GenericModel").SingleOrDefault(gm => gm.Attribute("Id").Value == "HIPC.GenericModel." + genericModel);
            if (matchingGenericModel is null)
            {
                return false;
            }

            return brandingInformation.All(bi =>
                    matchingGenericModel.Elements("InternalInstrumentModel").Any(iim =>
                    {
                        return iim.Attribute("Id").Value == "HIPC.InternalInstrumentModel." + bi.InternalInstrumentModel && iim.Elements("ReleasePackage").Any(rp => MajorMinorEquals(new Version(rp.Attribute("ReleasePackageVersion").Value), version));
                    }));
        }

        /// <summary>
        /// Fetches all packages, refuses to act on duplicates, installs each package that is
        /// missing or has incomplete branding, and reports every package. The update level changes
        /// only if at least one install succeeded.
        /// </summary>
        public async Task<PackageUpdaterResult<PackageResult[], ConfigurationQueryInformation>> CheckForReleasePackageUpdates()
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor("ReleasePackageUpdater", "CheckForReleasePackageUpdates");

            // get configuration
            var (packages, configuration, error) = await remotePackageProvider.GetAllReleasePackages().ConfigureAwait(false);

            // default to empty results (packages == null)
            var packageInstallationResult = new PackageUpdaterResult<PackageResult[], ConfigurationQueryInformation>()
            {
                AdditionalInformation = configuration.ToConfigurationQueryInformation(PcsArtifactProvider.PcsConfigurationSchemaVersion, error),
                Result = Array.Empty<PackageResult>(),
                Succeeded = false
            };

            // On a retrieval error the result is empty and not succeeded, and the portfolio is
            // left alone.
            if (!(error is null))
            {
                Logger?.LogWarning("PCS> No response returned when cheking for release package updates.");

                return packageInstallationResult;
            }

            // should not happen, but why not check ... :-)
            var duplicates = packages.GroupBy(x => x.packageInfo.Name + "." + x.packageInfo.Version.ToString(2)).Where(x => x.Count() > 1).ToArray();
            // Keys use the name plus the two-part version, so versions 2.3.1 and 2.3.4 of the same
            // name both give "<name>.2.3". Any such group stops the whole run before anything is
            // installed, and the keys are written into the query information.
            if (duplicates.Any())
            {
                foreach (var package in duplicates)
                {
                    Logger?.LogError("PCS> Multiple packages found for the same GenericModel and ReleasePackageVersion(major,minor) '" + package.Key + "'");
                }
                ((PcsQueryInformation)packageInstallationResult.AdditionalInformation).QueryErrorInformation = new ErrorInformation
                {
                    ErrorMessage = "Multiple packages found for the same GenericModel and ReleasePackageVersion(major,minor) in the configuration: " + string.Join(",", duplicates.Select(x => x.Key))
                };
                // unable to distinguish the packages, upate not possible without going bad downward
                return packageInstallationResult;
            }

            // check for packages requiring an update
            var packagesToUpdate = packages.Where(x => !FullPortfolioHasPackage(x.packageInfo.Name, x.packageInfo.Version) || !BrandingInformationUpToDate(x.packageInfo.Name, x.packageInfo.Version, x.brandingInfo)).ToArray();

            // A package needs an update when its portfolio entry or any of its branding entries is
            // missing.
            Logger?.LogInformation(packagesToUpdate.Any()
                ? "PCS> Release package(s) available for download/update: " + string.Join(" and ", packagesToUpdate.Select(p => p.packageInfo))
                : "PCS> No release packages to update");

            // install the required packages and add them to the results list
            var installationCount = 0;
            var installResults = new List<PackageResult>();
            // Packages are installed one at a time in list order; a failure is recorded and the
            // loop continues with the next package.
            foreach (var package in packagesToUpdate)
            {
                // Unlike EnsureReleasePackageAvailability, no update-level reset is saved before
                // these installs.
                var (status, updateError) = await InstallPackage(package.packageInfo, package.brandingInfo).ConfigureAwait(false);

                if (status == PackageAvailabilityStatus.Available)
                {
                    installationCount++;
                }

                installResults.Add(new PackageResult
                {
                    Package = package.packageInfo.ToPackageDescription(),
                    PackageErrorInformation = updateError,
                    Status = status,
                    PackageInstalled = status == PackageAvailabilityStatus.Available
                });
            }

            // Packages that needed no update are reported as Available with PackageInstalled
            // false, after the results of the installs.
            var allResults = installResults.Union(packages.Except(packagesToUpdate).Select(p => new PackageResult
            {
                Package = p.packageInfo.ToPackageDescription(),
                Status = PackageAvailabilityStatus.Available,
                PackageInstalled = false
            }));

            packageInstallationResult.Result = allResults.ToArray();

            // With no successful install the level is untouched. When some installs succeed the
            // level is cleared, and when all succeed it is set to configuration.UpdateLevel. For
            // example, with 3 packages to update and 2 successes, SetUpdateLevel("") runs. The
            // SetUpdateLevel result is not checked, and Succeeded is also true when nothing needed
            // an update (0 == 0).
            if (packagesToUpdate.Any())
            {
                // only update the update level if at least one package has been updated successfully
                if (installationCount > 0)
                {
                    // only advertise the update level reported by the hub if all packages have been updated successfully, otherwise reset it
                    await SetUpdateLevel(installationCount == packagesToUpdate.Length ? configuration.UpdateLevel : string.Empty).ConfigureAwait(false);
                }
            }

            // make sure that the restart is only prompted when packages have been updated successfully
            packageInstallationResult.Succeeded = installationCount == packagesToUpdate.Length;

            return packageInstallationResult;
        }

        /// <summary>
        /// Sets or adds the UpdateLevel attribute on the cached portfolio, then saves the whole
        /// document. Any exception, including one from the first load of FullPortfolio, becomes a
        /// failed UpdateResult carrying that exception.
        /// </summary>
        private async Task<UpdateResult> SetUpdateLevel(string updateLevel)
        {
            try
            {
                var portfolio = FullPortfolio;
                if (portfolio.Attribute("UpdateLevel") is null)
                {
                    Logger?.LogInformation($"PCS> Setting UpdateLevel to '{updateLevel}'.");
                    portfolio.Add(new XAttribute("UpdateLevel", updateLevel));
                }
                else
                {
                    Logger?.LogInformation($"PCS> Modifying UpdateLevel, from '{portfolio.Attribute("UpdateLevel")?.Value}' to '{updateLevel}'.");

                    portfolio.Attribute("UpdateLevel")?.SetValue(updateLevel);
                }

                return await configurationBackendUpdaterService.UpdateDocument("HearingSystemConfiguration.FullPortfolio", portfolio).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // An empty level appears in the log as "not available".
                var versionString = string.IsNullOrEmpty(updateLevel) ? "not available" : updateLevel;

                Logger?.LogError($"PCS> Error setting update level to '{versionString}'", e);

                return new UpdateResult { Success = false, RelatedException = e };
            }
        }

        /// <summary>
        /// Reads the cached portfolio, not the backend. A missing attribute and a cleared level
        /// both return an empty string.
        /// </summary>
        public string GetCurrentUpdateLevel()
        {
            using var performanceSensor = loggerFactory?.CreatePerformanceSensor("ReleasePackageUpdater", "GetCurrentUpdateLevel");

            return FullPortfolio.Attribute("UpdateLevel")?.Value ?? "";
        }

        /// <summary>
        /// False if either version is null. Build and revision are ignored, so 1.4 and 1.4.9 match
        /// while 1.4 and 1.5 do not.
        /// </summary>
        private static bool MajorMinorEquals(Version a, Version b) => !(a is null) && !(b is null) && a.Major == b.Major && a.Minor == b.Minor;

        /// <summary>
        /// Compares hardware value elements by their Id attribute alone, so Union in
        /// UpdateHardwareValues keeps one element per Id.
        /// </summary>
        class HardwareValuesComparer : IEqualityComparer<XElement>
        {
            bool IEqualityComparer<XElement>.Equals(XElement x, XElement y)
            {
                if (ReferenceEquals(x, null) && ReferenceEquals(y, null))
                {
                    return true;
                }
                else if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
                {
                    return false;
                }
                else
                {
                    return x.Attribute("Id")?.Value == y.Attribute("Id")?.Value;
                }
            }

            /// <summary>
            /// A missing Id hashes to 0, which agrees with Equals treating two elements without an
            /// Id as equal.
            /// </summary>
            int IEqualityComparer<XElement>.GetHashCode(XElement obj) => obj.Attribute("Id")?.Value.GetHashCode() ?? 0;
        }
    }
}
