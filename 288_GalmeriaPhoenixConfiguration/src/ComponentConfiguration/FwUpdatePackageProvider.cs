/*
 * Looks up a firmware update package for an instrument. It maps the instrument's model and
 * hardware platform uids to short ids through two cached configuration documents, then loads the
 * metadata document for that pair. Next it filters the document's UpdatePackage entries against
 * the instrument's versions, market and supported release packages, and picks the
 * highest-versioned entry that remains. RequestAvailableUpdatePackage drives this through
 * GetUpdatePackageMetadata, which calls the two resolvers, and then fetches the chosen package's
 * binary and release note. Both documents load on first use and are replaced whenever the optional
 * updater service raises DocumentUpdated for them.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;

using Syrora.MpConfig.Composition;
using Microsoft.Extensions.Logging;

using Syrora.MpConfig.Core;

namespace Galmeria.Phoenix.Configuration.ComponentConfiguration
{
    public static class Extensions
    {
        /// <summary>
        /// Uses int.Parse, so text that is not a plain integer throws a FormatException instead of
        /// yielding a default.
        /// </summary>
        public static int ToInt(this string value)
        {
            return int.Parse(value);
        }

        /// <summary>
        /// Keeps only runs of digits and drops every other character. For example, "1.2.3-beta4"
        /// gives "1.2.3" with fieldCount 3 and "1.2" with 2. Text with fewer than two digit runs,
        /// such as "7", makes the Version constructor throw, because it needs at least major and
        /// minor.
        /// </summary>
        public static Version ToVersion(this string value, int fieldCount)
        {
            var fields = System.Text.RegularExpressions.Regex.Matches(value, @"(\d+)").Cast<System.Text.RegularExpressions.Match>().Take(fieldCount).Select(m => m.Value);
            return new Version(String.Join(".", fields));
        }

        /// <summary>
        /// Ignores build and revision, so 1.2.3 and 1.2.9 are equal here; a null on either side
        /// gives false.
        /// </summary>
        public static bool MajorMinorEquals(this Version a, Version b)
        {
            return a != null && b != null && a.Major == b.Major && a.Minor == b.Minor;
        }
    }

    [Export(typeof(IFwUpdatePackageProvider), IsSingleton = true)]
    public class FwUpdatePackageProvider : IFwUpdatePackageProvider
    {
        private readonly ILoggerFactory loggerFactory;
        private ILogger logger;
        /// <summary>
        /// Both caches stay null until first read and are later overwritten by the DocumentUpdated
        /// handler.
        /// </summary>
        private XElement fullPortfolioCache;
        private XElement hardwareValuesCache;

        /// <summary>
        /// Stays null when no logger factory was supplied, which is why every call uses the
        /// null-conditional operator.
        /// </summary>
        private ILogger Logger => logger ??= loggerFactory?.CreateLogger<FwUpdatePackageProvider>();

        private IConfigurationBackendReaderService BackendReaderService { get; }
        private IConfigurationBackendUpdaterService BackendUpdaterService { get; }
        private DevelopmentModelSupport DevelopmentModels { get; }
        /// <summary>
        /// Loaded from the backend on first access and then reused until an update event replaces
        /// it.
        /// </summary>
        private XElement FullPortfolio => fullPortfolioCache ??= BackendReaderService.RetrieveDocument("HearingSystemConfiguration.FullPortfolio");
        public XElement HardwareValues => hardwareValuesCache ??= BackendReaderService.RetrieveDocument("HearingSystemConfiguration.HardwareValues");

        [ImportingConstructor]
        public FwUpdatePackageProvider(IConfigurationBackendReaderService backendReaderService,
                                       DevelopmentModelSupport developmentModels,
                                       [Instance(IsOptional = true)] IConfigurationBackendUpdaterService backendUpdaterService,
                                       [Instance(IsOptional = true)] ILoggerFactory loggerFactory)
        {
            this.loggerFactory = loggerFactory;
            BackendReaderService = backendReaderService;
            BackendUpdaterService = backendUpdaterService;
            DevelopmentModels = developmentModels;

            // Without an updater service the handler is never attached, so the cached documents
            // keep their first-loaded content; any other document ids are ignored.
            if (backendUpdaterService != null)
                backendUpdaterService.DocumentUpdated += (documentId, version, document) =>
                {
                    switch (documentId)
                    {
                        case "HearingSystemConfiguration.FullPortfolio":
                            fullPortfolioCache = document;
                            break;
                        case "HearingSystemConfiguration.HardwareValues":
                            hardwareValuesCache = document;
                            break;
                    }
                };
        }

        /// <summary>
        /// Returns null when no package matches; otherwise the result combines the package binary
        /// with the release note for the instrument's market.
        /// </summary>
        public async Task<UpdatePackage> RequestAvailableUpdatePackage(UpdatePackageIdentificationData instrument)
        {
            // A null factory yields a null resource, which the using statement accepts, so no
            // performance measurement is taken.
            using (loggerFactory?.CreatePerformanceSensor("FwUpdatePackageProvider", "RequestAvailableUpdatePackage(instrument)"))
            {
                var metadata = GetUpdatePackageMetadata(instrument);
                if (metadata == null)
                {
                    Logger?.LogInformation("Could not find any update packages.");
                    return null;
                }

                // The binary is addressed by the package name and versioned by the model version
                // as major.0, for example 7.0.
                var zipData = BackendReaderService.RetrieveBinary("FirmwareUpdates.UpdatePackage." + metadata.PackageId, metadata.BrandedProductModelVersion);

                // At least one market matches, because the filter required it; two entries whose
                // ids match case-insensitively would make Single throw.
                var marketInfo = metadata.AvailableMarkets.Single(x => x.Market.Equals(instrument.MarketInfo, StringComparison.InvariantCultureIgnoreCase));

                var package = new UpdatePackage
                {
                    ZipData = zipData,
                    ReleasePackageVersion = metadata.ReleasePackageVersion,
                    ReleaseNotes = marketInfo.ReleaseNote,
                    SigningType = metadata.SigningType
                };

                // No await used, so just to make the method async
                await Task.Yield();

                return package;
            }
        }

        /// <summary>
        /// Returns null when either id cannot be resolved, when no metadata document exists for the
        /// pair, or when no entry passes the filters.
        /// </summary>
        private UpdatePackageMetadata GetUpdatePackageMetadata(UpdatePackageIdentificationData identification)
        {
            var (iimUid, supportedReleasePackages) = ResolveInternalInstrumentModel(identification);
            var hwpcUid = ResolveHardwarePlatform(identification);
            if (string.IsNullOrEmpty(iimUid) || string.IsNullOrEmpty(hwpcUid))
            {
                return null;
            }

            // Example: model id "12" and platform id "4" give
            // "FirmwareUpdates.UpdatePackageMetadata.12.4".
            var document = BackendReaderService.TryRetrieveDocument("FirmwareUpdates.UpdatePackageMetadata." + iimUid + "." + hwpcUid, null);

            if (document == null)
            {
                return null;
            }

            // Uids must match exactly and package versions must be at least the instrument's. The
            // installed primary app must be at or above the minimum and strictly below the package
            // version; for example, installed 2.1.0 keeps a 2.3.0 package but drops a 2.1.0 one.
            // The installed maintenance app must lie between its minimum and the package's
            // version. The release package's major.minor must appear in the model's supported
            // list. An entry missing any of these elements throws rather than being skipped.
            var updatePackages = document.Elements("UpdatePackage")
                .Where(up =>
                    up.Element("InternalInstrumentBrandUid").Value.ToInt() == identification.InternalInstrumentBrand &&
                    up.Element("InternalInstrumentModelUid").Value.ToInt() == identification.InternalInstrumentModel &&
                    up.Element("InternalInstrumentModelVersion").Value.ToInt() >= identification.BrandedProductModelVersion &&
                    up.Element("GenericProductModelUid").Value.ToInt() == identification.GenericModel &&
                    up.Element("GenericProductModelVersion").Value.ToInt() >= identification.GenericModelVersion &&
                    up.Element("HardwarePlatformConfigurationUid").Value.ToInt() == identification.HardwarePlatformConfiguration &&
                    up.Element("HardwarePlatformConfigurationVersion").Value.ToInt() >= identification.HardwarePlatformConfigurationVersion &&
                    up.Element("PrimaryAppVersion").Value.ToVersion(3) > identification.PrimaryAppVersion.ToVersion(3) &&
                    up.Element("PrimaryAppMinimumVersion").Value.ToVersion(3) <= identification.PrimaryAppVersion.ToVersion(3) &&
                    up.Element("MaintenanceAppMinimumVersion").Value.ToVersion(3) <= identification.MaintenanceAppVersion.ToVersion(3) &&
                    up.Element("MaintenanceAppVersion").Value.ToVersion(3) >= identification.MaintenanceAppVersion.ToVersion(3) &&
                    up.Element("SoftwareMinimumVersion").Value.ToVersion(3) <= identification.ApplicationVersion.ToVersion(3) &&
                    up.Element("AvailableMarkets").Elements("AvailableMarket").Any(x => x.Attribute("Id").Value.Equals(identification.MarketInfo, StringComparison.InvariantCultureIgnoreCase)) &&
                    supportedReleasePackages.Contains(up.Element("ReleasePackageVersion").Value.ToVersion(2))
                )
                    .ToArray();

            // Runs only when checks are enabled and a development model exists. It drops entries
            // whose generic model and release package count as a development model, unless an
            // exact release package with matching checksums is available.
            if (DevelopmentModels.DevelopmentModelChecksEnabled && DevelopmentModels.AnyDevelopmentModels)
            {
                updatePackages = updatePackages.Where(x =>
                {
                    var genericModelUid = x.Element("GenericProductModelUid").Value.ToInt();
                    var packageVersion = x.Element("ReleasePackageVersion").Value.ToVersion(3);
                    return !(DevelopmentModels.IsDevelopmentModel(genericModelUid, packageVersion) && !DevelopmentModels.IsExactReleasePackageAvailable(genericModelUid, packageVersion, x.Element("ConfigurationPackageChecksum").Value, x.Element("ESPlatformChecksum").Value));
                }).ToArray();
            }


            // in case of multiple update packages matching criteria, pick the updatepackage with the highest versions in the following fields, in order of importance:
            // InternalInstrumentModelVersion, GenericProductModelVersion, HardwarePlatformConfigurationVersion, PrimaryAppVersion, MaintenanceAppVersion
            if (updatePackages.Length == 0)
            {
                return null;
            }

            // Sorting ascending and taking Last selects the highest value, with later keys only
            // breaking ties. For example, two entries both at model version 5, with generic
            // versions 2 and 3, yield the one at 3. Because OrderBy is stable, a full tie goes to
            // the entry that appears later in the document.
            var updatePackage = updatePackages
                .OrderBy(up => up.Element("InternalInstrumentModelVersion").Value.ToInt())
                .ThenBy(up => up.Element("GenericProductModelVersion").Value.ToInt())
                .ThenBy(up => up.Element("HardwarePlatformConfigurationVersion").Value.ToInt())
                .ThenBy(up => up.Element("PrimaryAppVersion").Value.ToVersion(3))
                .ThenBy(up => up.Element("MaintenanceAppVersion").Value.ToVersion(3))
                .Last();

            var packageName = updatePackage.Element("packageName").Value;
            // Only the model version feeds this, so a value of 7 becomes 7.0 and later addresses
            // the binary.
            var brandedProductModelVersion = new Version(updatePackage.Element("InternalInstrumentModelVersion").Value.ToInt(), 0);
            // Three fields are kept here, whereas the supported-list comparison above used two.
            var releasePackageVersion = updatePackage.Element("ReleasePackageVersion").Value.ToVersion(3);
            // The projection is deferred until ToArray below, so a missing Id or ReleaseNote
            // attribute throws at that point.
            var availableMarkets = updatePackage.Element("AvailableMarkets").Elements("AvailableMarket").Select(x => new MarketInfo
            {
                Market = x.Attribute("Id").Value,
                ReleaseNote = x.Attribute("ReleaseNote").Value
            });
            // A missing element or unparsable text leaves signingType at the enum's default value.
            Enum.TryParse(updatePackage.Element("SigningType")?.Value, out SigningType signingType);

            return new UpdatePackageMetadata
            {
                PackageId = packageName,
                BrandedProductModelVersion = brandedProductModelVersion,
                ReleasePackageVersion = releasePackageVersion,
                SigningType = signingType,
                AvailableMarkets = availableMarkets.ToArray()
            };
        }

        /// <summary>
        /// Returns the last dot-separated segment of the matching platform's Id, so "A.B.C" gives
        /// "C". It returns null when no element has this uid, and SingleOrDefault throws if several
        /// do.
        /// </summary>
        private string ResolveHardwarePlatform(UpdatePackageIdentificationData instrument)
        {
            var hwpcUid = instrument.HardwarePlatformConfiguration.ToString();

            //find uid in HSC
            var hip = HardwareValues.Elements("HIPC.HardwarePlatform").SingleOrDefault(x => x.Attribute("Uid").Value == hwpcUid);
            if (hip == null)
                return null;

            var id = hip.Attribute("Id").Value;
            //find hwpc-id by splitting hwpc-uid with delimiter "." and pick last item
            return id.Split('.').Last();
        }

        /// <summary>
        /// Searches InternalInstrumentModel elements under every GenericModel and also collects the
        /// model's ReleasePackage versions as major.minor. A model without ReleasePackage children
        /// yields an empty list, which rejects every package in the filter.
        /// </summary>
        private (string Id, Version[] SupportedReleasePackageVersions) ResolveInternalInstrumentModel(UpdatePackageIdentificationData instrument)
        {
            var iimUid = instrument.InternalInstrumentModel.ToString();
            var model = FullPortfolio.Elements("GenericModel").Elements("InternalInstrumentModel").SingleOrDefault(x => x.Attribute("Uid").Value == iimUid);
            if (model == null)
                return (null, null);

            //find iim-uid in portfolio
            var id = model.Attribute("Id").Value;
            Version[] supportedReleasePackageVersions = model
                .Elements("ReleasePackage")
                .Select(x => x.Attribute("ReleasePackageVersion").Value.ToVersion(2))
                .ToArray();

            //find iim-id by splitting iim-uid with delimiter "." and pick last item
            return (id.Split('.').Last(), supportedReleasePackageVersions);

        }
    }

    /// <summary>
    /// Carries the chosen entry's values from GetUpdatePackageMetadata to
    /// RequestAvailableUpdatePackage.
    /// </summary>
    internal class UpdatePackageMetadata
    {
        public string PackageId { get; set; }
        public Version BrandedProductModelVersion { get; set; }
        public Version ReleasePackageVersion { get; set; }
        public MarketInfo[] AvailableMarkets { get; set; }
        public SigningType SigningType { get; set; }
    }

    /// <summary>
    /// Pairs a market id with its release note, both read from an AvailableMarket element's
    /// attributes.
    /// </summary>
    internal class MarketInfo
    {
        public string Market { get; set; }
        public string ReleaseNote { get; set; }
    }
}
