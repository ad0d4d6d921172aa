using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Syrora.MpConfig.Core
{
    /// <summary>
    /// A Utility class for quering development model information.
    /// </summary>
    public class DevelopmentModelSupport
    {
        /// <summary>
        /// Gets a lookup of development model versions by genericModel
        /// </summary>
        private ILookup<string, Version> DevelopmentModels
        {
            get
            {
                // Built on first use from the FullPortfolio document: each ReleasePackageVersion
                // under DevelopmentModels/GenericModel becomes an entry keyed by that
                // GenericModel's Id. Without a DevelopmentModels element the chain yields null,
                // and an empty lookup is cached instead. A malformed version text throws here.
                return developmentModels ??= backendReaderService
                    .RetrieveDocument("HearingSystemConfiguration.FullPortfolio")
                    .Element("DevelopmentModels")?.Elements("GenericModel")
                    .SelectMany(gm => gm.Elements("ReleasePackageVersion").Select(rpv =>
                        new KeyValuePair<string, Version>(gm.Attribute("Id").Value, new Version(rpv.Value))))
                    .ToLookup(x => x.Key, x => x.Value)
                    ?? Enumerable.Empty<Version>().ToLookup(x => (string)null);
            }
        }

        /// <summary>
        /// Gets a dictionary of generic model numuberal Ids by generic model uid
        /// </summary>
        private Dictionary<string, string> GenericModelByUid
        {
            get
            {
                // ToDictionary throws on a repeated Uid; a missing Uid or Id attribute fails too.
                return genericModelByUid ??= backendReaderService
                    .RetrieveDocument("HearingSystemConfiguration.HardwareValues")
                    .Elements("HIPC.GenericModel")
                    .ToDictionary(x => x.Attribute("Uid").Value, y => y.Attribute("Id").Value);
            }
        }

        /// <summary>
        /// Gets a dictionary of generic model numuberal Ids by internal instrument model
        /// </summary>
        private Dictionary<string, string> GenericModelByIimc
        {
            get
            {
                if (genericModelByIimc == null)
                {
                    var doc = backendReaderService.RetrieveDocument("HearingSystemConfiguration.FullPortfolio");
                    var thing = doc.Elements("GenericModel");
                    // Maps each InternalInstrumentModel Id to the Id of its enclosing top-level
                    // GenericModel. A model Id listed twice throws.
                    genericModelByIimc = thing
                        .SelectMany(gm =>
                            gm.Elements("InternalInstrumentModel")
                            .Select(iim =>
                            new KeyValuePair<string, string>(iim.Attribute("Id").Value, gm.Attribute("Id").Value))
                        ).ToDictionary(x => x.Key, x => x.Value);
                }

                return genericModelByIimc;
            }
        }
        /// <summary>
        /// Gets whether the development model checks are enabled.
        /// </summary>
        public bool DevelopmentModelChecksEnabled
        {
            get
            {
                if (devModelChecksEnabled == null)
                {
                    // A provider, when present, decides. With no value from it, the configuration
                    // entry decides: only text that parses as true ("True", "true") disables the
                    // checks, and missing or unparsable text leaves them on.
                    devModelChecksEnabled = !developmentModelChecks?.DisableDevelopmentModelCheck;
                    if (devModelChecksEnabled == null)
                    {
                        devModelChecksEnabled = !(bool.TryParse(serviceConfigurationProvider?.LookupValue("DisableDevelopmentModelCheck"), out var disableDevelopmentModelChecks) && disableDevelopmentModelChecks);
                    }
                }
                // Cached for the lifetime of the object; the document-update handler does not
                // reset it.
                return devModelChecksEnabled.Value;
            }
        }

        /// <summary>
        /// True when at least one generic model lists a development release package.
        /// </summary>
        public bool AnyDevelopmentModels => DevelopmentModels.Any();

        private readonly IConfigurationBackendReaderService backendReaderService;

        private readonly IDevelopmentModelChecksProvider developmentModelChecks;
        private readonly IServiceConfigurationProvider serviceConfigurationProvider;

        private bool? devModelChecksEnabled;
        private ILookup<string, Version> developmentModels;
        private Dictionary<string, string> genericModelByUid;
        private Dictionary<string, string> genericModelByIimc;

        /// <summary>
        /// Initializes a new instance of the <see cref="DevelopmentModelSupport"/> class.
        /// </summary>
        /// <param name="backendReaderService"></param>
        /// <param name="configurationBackendUpdaterServiceService"></param>
        /// <param name="serviceConfigurationProvider"></param>
        /// <param name="developmentModelChecks"></param>
        public DevelopmentModelSupport(IConfigurationBackendReaderService backendReaderService, IConfigurationBackendUpdaterService configurationBackendUpdaterServiceService, IServiceConfigurationProvider serviceConfigurationProvider, IDevelopmentModelChecksProvider developmentModelChecks)
        {
            this.backendReaderService = backendReaderService;
            this.developmentModelChecks = developmentModelChecks;
            this.serviceConfigurationProvider = serviceConfigurationProvider;

            if(configurationBackendUpdaterServiceService != null)
            {
                // Flush cache on document update
                configurationBackendUpdaterServiceService.DocumentUpdated += (string documentId, Version version, XElement document) =>
                {
                    // Only these two documents feed the caches. Clearing all three makes the next
                    // read rebuild from the updated content. Without an updater, the caches are
                    // never refreshed.
                    if (documentId == "HearingSystemConfiguration.FullPortfolio"
                        || documentId == "HearingSystemConfiguration.HardwareValues")
                    {
                        developmentModels = null;
                        genericModelByUid = null;
                        genericModelByIimc = null;
                    }
                };
            }
        }

        /// <summary>
        /// Whether the instrument data model has a corresponding development model (i.e., the instrument is a development instrument)
        /// </summary>
        /// <param name="internalInstrumentModel">The internal instrument model</param>
        /// <returns><code>true</code> if there exist a development release package of the instrument, <code>false</code> otherwise.</returns>
        public bool HasDevelopmentModel(string internalInstrumentModel)
        {
            // Returns early so the instrument-model map is not built when no development model
            // exists.
            if (!AnyDevelopmentModels)
            {
                return false;
            }

            // Unknown instrument models give false.
            return this.GenericModelByIimc.TryGetValue(internalInstrumentModel, out var gm) && this.DevelopmentModels[gm].Any();
        }

        /// <summary>
        /// Whether the release package (genericModelUid + releasePackageVersion) is a development package.
        /// </summary>
        /// <param name="genericModelUid">The generic model Uid</param>
        /// <param name="releasePackageVersion">The version of the generic model release package</param>
        /// <returns><code>true</code> if it is a development package, <code>false</code> otherwise.</returns>
        public bool IsDevelopmentModel(int genericModelUid, Version releasePackageVersion)
        {
            if (!AnyDevelopmentModels)
            {
                return false;
            }
            // An unknown Uid leaves gm null. The lookup returns an empty sequence for a key it
            // does not hold, so the result is false.
            this.GenericModelByUid.TryGetValue(genericModelUid.ToString(), out var gm);
            return this.DevelopmentModels[gm].Any(x => x.MajorMinorEquals(releasePackageVersion));
        }

        /// <summary>
        /// Whether the release package (genericModelId + releasePackageVersion) is a development package.
        /// </summary>
        /// <param name="genericModel">The generic model Id (numerical)</param>
        /// <param name="releasePackageVersion">The version of the generic model release package</param>
        /// <returns><code>true</code> if it is a development package, <code>false</code> otherwise.</returns>
        public bool IsDevelopmentModel(string genericModel, Version releasePackageVersion)
        {
            if (!AnyDevelopmentModels)
            {
                return false;
            }
            return this.DevelopmentModels[genericModel].Any(x => x.MajorMinorEquals(releasePackageVersion));
        }

        /// <summary>
        /// Checks whether the exact release package exists
        /// </summary>
        /// <param name="genericModelUid">Generic Model Uid of the instrument</param>
        /// <param name="releasePackageVersion">The release package version</param>
        /// <param name="configurationPackageChecksum">The configuration package checksum</param>
        /// <param name="esPlatformChecksum">The embedded platform (ES) checksum</param>
        /// <returns><code>true</code> if exact release package exists, <code>false</code> otherwise.</returns>
        public bool IsExactReleasePackageAvailable(int genericModelUid, Version releasePackageVersion, string configurationPackageChecksum, string esPlatformChecksum)
        {
            this.GenericModelByUid.TryGetValue(genericModelUid.ToString(), out var gm);
            // Uses exact Version equality over all components here, not MajorMinorEquals. A
            // version listed twice under one model makes SingleOrDefault throw.
            if (this.DevelopmentModels[gm].SingleOrDefault(x => x == releasePackageVersion) == null)
            {
                return false;
            }
            // The document id uses the third dot-separated segment of the generic model Id:
            // "x.y.z" gives "z.GenericModel". An Id with fewer segments throws.
            var checksums = backendReaderService.RetrieveDocument($"{gm.Parts(2)}.GenericModel", releasePackageVersion).Element("Checksums");
            // Without a Checksums element both reads are null, so the result is true only if both
            // passed checksums are null too.
            return
                checksums?.Element("ConfigurationPackageChecksum").Value == configurationPackageChecksum &&
                checksums?.Element("ESPlatformChecksum").Value == esPlatformChecksum;
        }
    }
}
