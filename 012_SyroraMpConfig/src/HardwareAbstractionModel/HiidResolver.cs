/*
 * Maps values from a HIID property dictionary to string identifiers by looking up Uid attributes
 * in XML documents obtained from DocumentRetrieval. Numeric Uids are turned into strings and
 * matched against the hardware-values or full-portfolio document, and the matching element's Id is
 * returned. A generic model Id and release package version then select a generic-model document,
 * from which the HIID interface version and ES platform targets are read. Absent keys or unmatched
 * elements give null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Syrora.MpConfig.Composition;
using Syrora.MpConfig.Core;

namespace Syrora.MpConfig.HardwareAbstractionModel
{
    [Export(new[] { typeof(HiidResolver) }, IsSingleton = true)]
    public class HiidResolver
    {
        // Source of every XML document read here; each method fetches its document again on every
        // call.
        private readonly DocumentRetrieval documentRetrieval;

        [ImportingConstructor]
        public HiidResolver(DocumentRetrieval configuration)
        {
            this.documentRetrieval = configuration;
        }

        // A value of 42 becomes "42" and selects the HIPC.GenericModel element with Uid="42",
        // returning its Id; no match gives null, and two matches make SingleOrDefault throw.
        public string? ResolveGenericModel(IReadOnlyDictionary<string, object> hiidProperties)
        {
            if (!hiidProperties.TryGetValue("HIID.EIMGenericModelKey.GenericModel", out uint gm))
            {
                return null;
            }

            var uid = gm.ToString();

            var xmlDocument = documentRetrieval.RetrieveHardwareValuesDocument();
            // Every HIPC.GenericModel element must carry a Uid attribute, because .Value is read
            // without a null check.
            var xmlElement = xmlDocument.Elements("HIPC.GenericModel").SingleOrDefault(x => x.Attribute("Uid").Value == uid);

            var id = xmlElement?.Attribute("Id").Value;

            return id;
        }

        // Searches the portfolio rather than the hardware values: a GenericModel matches when any
        // of its InternalInstrumentModel children has the given Uid, so one Uid under two generic
        // models makes SingleOrDefault throw.
        public string? ResolveGenericModel(int internalInstrumentModel)
        {
            var uid = internalInstrumentModel.ToString();
            var xmlDocument = documentRetrieval.RetrieveFullPortfolioDocument();
            var xmlElement = xmlDocument
                .Elements("GenericModel").SingleOrDefault(gm => gm.Elements("InternalInstrumentModel").Any(iim => iim.Attribute("Uid").Value == uid));

            return xmlElement?.Attribute("Id").Value;
        }

        // Same Uid-to-Id lookup as the generic model, but over HIPC.HardwarePlatform elements.
        public string? ResolveHardwarePlatform(IReadOnlyDictionary<string, object> hiidProperties)
        {
            string hardwarePlatformUidKey = "HIID.EIMHardwarePlatformConfigurationKey.HardwarePlatformConfiguration";
            
            if (!hiidProperties.TryGetValue(hardwarePlatformUidKey, out uint hp))
            {
                return null;
            }

            var uid = hp.ToString();

            var xmlDocument = documentRetrieval.RetrieveHardwareValuesDocument();
            var xmlElement = xmlDocument.Elements("HIPC.HardwarePlatform").SingleOrDefault(x => x.Attribute("Uid").Value == uid);

            var id = xmlElement?.Attribute("Id").Value;

            return id;
        }



        public string? ResolveInternalInstrumentModel(IReadOnlyDictionary<string, object> hiidProperties)
        {
            if (!hiidProperties.TryGetValue("HIID.EIMProductModelKey.InternalInstrumentModel", out uint iim))
            {
                return null;
            }

            // Delegates to the uint overload so both paths share one portfolio lookup.
            return ResolveInternalInstrumentModel(iim);
        }

        public string? ResolveInternalInstrumentModel(uint internalInstrumentModelUid)
        {
            var xmlDocument = documentRetrieval.RetrieveFullPortfolioDocument();

            // Flattens InternalInstrumentModel elements across all generic models; the
            // null-conditional on Uid skips elements lacking that attribute instead of throwing.
            var xmlElement = xmlDocument.Elements("GenericModel")
                .Elements("InternalInstrumentModel")
                .SingleOrDefault(x => x.Attribute("Uid")?.Value == $"{internalInstrumentModelUid}");

            var id = xmlElement?.Attribute("Id").Value;
            return id;
        }

        public Version ResolveHiidVersion(string genericModel, Version releasePackageVersion)
        {
            var xmlDocument = documentRetrieval.RetrieveGenericModelDocument(genericModel, releasePackageVersion);

            // The attribute must be a string Version.Parse accepts, such as "2.3"; a missing
            // element or attribute, or an unparsable value, throws.
            var hiidInterfaceVersion = Version.Parse(xmlDocument.Element("DocumentVersions").Element("HiidInterface").Attribute("Version").Value);

            return hiidInterfaceVersion;
        }

        // Finds the HardwarePlatform with the given Id in the generic-model document and returns a
        // target Id from it; a missing element anywhere along the chain yields null.
        public string ResolveEsPlatformTarget(string genericModel, Version releasePackageVersion, string hardwarePlatformId, ApplicationType applicationType = ApplicationType.Primary)
        {
            var genericModelDocument = documentRetrieval.RetrieveGenericModelDocument(genericModel, releasePackageVersion);

            // Primary reads the single EsPlatformTarget child; any other application type is
            // looked up among SecondaryEsPlatformTargets.
            if (applicationType == ApplicationType.Primary)
            {
                var esPlatformTarget = genericModelDocument?.Element("HardwarePlatforms")?.Elements("HardwarePlatform")
                ?.SingleOrDefault(platform => platform.Attribute("Id").Value == hardwarePlatformId)?.Element("EsPlatformTarget")?.Attribute("Id").Value;

                return esPlatformTarget;
            }
            else
            {
                // The enum name is compared case-insensitively with each ApplicationType
                // attribute, and two entries for the same type make SingleOrDefault throw.
                var esPlatformTarget = genericModelDocument?.Element("HardwarePlatforms")?.Elements("HardwarePlatform")
                ?.SingleOrDefault(platform => platform.Attribute("Id").Value == hardwarePlatformId)?.Element("SecondaryEsPlatformTargets")
                ?.Elements("SecondaryEsPlatformTarget")?.SingleOrDefault(el => el.Attribute("ApplicationType").Value.Equals(applicationType.ToString(), StringComparison.InvariantCultureIgnoreCase))?.Attribute("Id").Value;

                return esPlatformTarget;
            }
        }

        // Passes the stored Version through unchanged, or null when the key is absent.
        public Version? ResolveReleasePackageVersion(IReadOnlyDictionary<string, object> hiidProperties)
        {
            if (!hiidProperties.TryGetValue("HIID.PlatformVersionInfo.ReleasePackageVersion", out Version releasePackageVersion))
            {
                return null;
            }

            return releasePackageVersion;
        }

        // Both checksum readers follow the same pattern with nullable uint values.
        public uint? ResolveESPlatformChecksum(IReadOnlyDictionary<string, object> hiidProperties)
        {
            if (!hiidProperties.TryGetValue("HIID.PlatformVersionInfo.ESPlatformChecksum", out uint? esPlatformChecksum))
            {
                return null;
            }

            return esPlatformChecksum;
        }

        public uint? ResolveConfigurationPackageChecksum(IReadOnlyDictionary<string, object> hiidProperties)
        {
            if (!hiidProperties.TryGetValue("HIID.PlatformVersionInfo.ConfigurationPackageChecksum", out uint? configurationPackageChecksum))
            {
                return null;
            }

            return configurationPackageChecksum;
        }
    }
}
