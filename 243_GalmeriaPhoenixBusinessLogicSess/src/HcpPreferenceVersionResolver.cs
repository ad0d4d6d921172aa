/*
 * Merges a user's stored preference XML with the configured default preferences so the result fits
 * the current class version. The stored major version is read first, and data from a newer version
 * is dropped in favour of the defaults. Otherwise the user document is upgraded one major step at
 * a time by the injected single-step resolvers. Then every preference the user lacks or left empty
 * is filled from the defaults, and the result is stamped with the class's major version.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;
using HcpPreferenceData = Galmeria.Phoenix.BusinessLogic.HcpPreferenceData;

namespace Galmeria.Phoenix.BusinessLogic.SessionManager
{
    [Export(typeof(HcpPreferenceVersionResolver), IsSingleton = false)]
    public sealed class HcpPreferenceVersionResolver
    {
        /// <summary>
        /// All registered single-step resolvers; each one is picked by the major versions it
        /// converts from and to.
        /// </summary>
        private readonly IHcpPreferenceSingleVersionResolver[] versionResolvers;

        [ImportingConstructor]
        public HcpPreferenceVersionResolver(IHcpPreferenceSingleVersionResolver[] versionResolvers)
        {
            this.versionResolvers = versionResolvers;
        }

        /// <summary>
        /// Solves conflict between defaultHcpPreferences version and originalUserData version. 
        /// Idea:
        /// 1. We have originalUserData (from EPM). Let's check its version
        /// 2. If version from originalUserData is greater than class version (HcpPreferenceData), use defaultFactoryData
        /// 3. Otherwise, we are patching original user data: upgrade it version by version and add properties missing in it from defaultFactoryData
        /// </summary>
        /// <param name="originalUserData">Original user data present in EPM</param>
        /// <param name="defaultHcpPreferences">Default data induced by FPM.cfg HcpPreferenceData section</param>
        public string ResolveVersionConflict(string originalUserData, string defaultHcpPreferences)
        {
            // Throws if the user XML cannot be parsed or lacks exactly one MajorVersion and one
            // MinorVersion element.
            var versions = GetVersions(originalUserData);
            // Only major versions are compared; minor versions play no part in this choice.
            if (versions.TargetClassMajorVersion < versions.XmlSrcMajorVersion)
            {
                // fall back, when user data stores preferences from future version
                return Utils.SerializeToXmlString(new HcpPreferenceDataWithVersion
                {
                    HcpPreferenceData = Utils.DeserializeFromXmlString<HcpPreferenceData>(defaultHcpPreferences)
                });
            }
            // The defaults are parsed into the class and serialized again, so the steps below work
            // on the class's own serialized form of them.
            var patchedDefaultPreferences = Utils.SerializeToXmlString(Utils.DeserializeFromXmlString<HcpPreferenceData>(defaultHcpPreferences));

            // Example: stored version 1 and class version 4 give 1, 2, 3, which runs the 1 to 2, 2
            // to 3 and 3 to 4 steps in order. Equal versions give an empty range and no steps.
            var majorUpgradeRequiredTimes = Enumerable.Range(versions.XmlSrcMajorVersion, versions.TargetClassMajorVersion - versions.XmlSrcMajorVersion);

            var noahDoc = XDocument.Parse(originalUserData);
            foreach (var oldVersion in majorUpgradeRequiredTimes)
            {
                var newVersion = oldVersion + 1; // for traceability
                // A step with no registered resolver is skipped, while two resolvers for the same
                // step make SingleOrDefault throw.
                var versionResolver = versionResolvers.SingleOrDefault(x => x.PreviousVersion.Major == oldVersion && x.NewVersion.Major == newVersion);

                if (versionResolver != null)
                {
                    noahDoc = versionResolver.Resolve(patchedDefaultPreferences, noahDoc);
                }
            }

            noahDoc = ResolveMissingProperties(patchedDefaultPreferences, noahDoc);
            // The result carries the class major version and minor version 0.
            return HcpPreferenceHelper.SerializeNoahDocWithVersion(noahDoc, versions.TargetClassMajorVersion);
        }

        /// <summary>
        /// Copies missing properties from patchedDefaultPreferences to originalUserData and returns patched originalUserData
        /// Note: Method changes originalUserData argument
        /// </summary>
        private static XDocument ResolveMissingProperties(string patchedDefaultPreferences, XDocument originalUserData)
        {
            // factoryDocElements comes out of the first pass so that the pediatric pass reuses the
            // same parsed defaults.
            var updatedDoc = AddMissingProperties(patchedDefaultPreferences, originalUserData, out List<XElement> factoryDocElements);
            updatedDoc = AddMissingPediatricProperties(factoryDocElements, updatedDoc);
            return updatedDoc;
        }

        private static XDocument AddMissingProperties(string patchedDefaultPreferences, XDocument originalUserData, out List<XElement> factoryDocElements)
        {
            // Properties with an empty value are left out here, so they count as missing and get
            // filled from the defaults below.
            var originalUserDataProperties = originalUserData
                .Descendants("HcpPreferenceData")
                .Elements()
                .Where(e => !string.IsNullOrEmpty(e.Value))
                .Select(e => e.Name);

            var factoryDoc = XDocument.Parse(patchedDefaultPreferences);
            factoryDocElements = factoryDoc.Descendants("HcpPreferenceData").Elements().ToList();

            var factoryProperties = factoryDocElements.Select(e => e.Name);
            // Every default property must carry a value; otherwise the merge stops with an
            // InvalidOperationException that lists the empty ones.
            var withoutValue = factoryDocElements.Where(x => string.IsNullOrEmpty(x.Value)).ToArray();
            if (withoutValue.Any())
            {
                var names = string.Join(",\n", withoutValue.Select(x => x.Name));
                throw new InvalidOperationException(FormattableString.Invariant(
                    $"Cannot merge {typeof(HcpPreferenceData)} with noah preferences, because {withoutValue.Length} properties have no value:\n[{names}]"));
            }
            // These are names the defaults have but the user data lacks or leaves empty. Example:
            // defaults A, B and C, with user A set and B empty, give B and C.
            var defaultPropertiesThatAreNotPresentInNoahData = factoryProperties.Except(originalUserDataProperties);

            var missingDefaultElements =
                defaultPropertiesThatAreNotPresentInNoahData.Select(p => factoryDoc.Descendants("HcpPreferenceData").Single().Element(p));

            // Of those, the ones present but empty in the user data, which is B in the example
            // above.
            var extraDefaultElementsInNoahData = defaultPropertiesThatAreNotPresentInNoahData
                .Select(p => new { element = originalUserData.Descendants("HcpPreferenceData").SingleOrDefault()?.Element(p) })
                .Where(a => a.element != null)
                .Select(a => a.element)
                .ToArray();

            // If the user root is not HcpPreferenceDataWithVersion, nothing is added and the
            // document is returned unchanged.
            var element = originalUserData.Element("HcpPreferenceDataWithVersion")?.Element("HcpPreferenceData");
            if (element != null)
            {
                AddNewElements(missingDefaultElements, extraDefaultElementsInNoahData, element);
            }

            return originalUserData;
        }

        private static XDocument AddMissingPediatricProperties(List<XElement> factoryDocElements, XDocument noahDoc)
        {
            // Child names of the first group entry under the defaults' PediatricAgeGroup; this is
            // null when the defaults have no such group, and the pass is then skipped.
            var propertiesFactory = factoryDocElements.Elements("PediatricAgeGroup").FirstOrDefault()?.Elements().Select(e => e.Name);
            if (propertiesFactory != null)
            {
                // The user document must hold at least one group entry, or First throws; the child
                // names of its first entry are taken as the user's properties.
                var propertiesNoah = noahDoc.Descendants("HcpPreferenceData").Elements("PediatricAgeGroup").Elements().First().Elements().Select(e => e.Name);
                var missing = propertiesFactory.Except(propertiesNoah).ToList();
                if (missing.Any())
                {
                    // For each default group, the missing properties are copied into the user
                    // group with the same AgeGroupIndex value; Single throws when no user group or
                    // several user groups match.
                    foreach (var group in factoryDocElements.Elements("PediatricAgeGroup"))
                    {
                        XElement groupId = group.Element("AgeGroupIndex");
                        foreach (var missingElement in missing.Select(x => group.Element(x)))
                        {
                            noahDoc.Descendants("HcpPreferenceData").Elements("PediatricAgeGroup").Elements()
                                .Single(g => g?.Element("AgeGroupIndex")?.Value == groupId?.Value).Add(missingElement);
                        }
                    }
                }
            }
            return noahDoc;
        }

        private static void AddNewElements(IEnumerable<XElement> extraDefaultElements, XElement[] existingNoahDocElements, XElement element)
        {
            foreach (var defaultElement in extraDefaultElements)
            {
                // Empty elements already in the user data receive the default's content in place
                // and keep their position, while absent ones are appended to HcpPreferenceData. In
                // the example, B is refilled where it stands and C is added at the end.
                var existingElement = existingNoahDocElements.FirstOrDefault(p => p.Name.Equals(defaultElement.Name));
                if (existingElement != null)
                {
                    existingElement.ReplaceNodes(defaultElement.Nodes());
                }
                else
                {
                    element.Add(defaultElement);
                }
            }
        }

        private static OfficePersister.XmlContentVersion GetVersions(string userData)
        {
            var doc = XDocument.Parse(userData);
            // The target version comes from a fresh instance, meaning the version the class sets
            // by default.
            var hcpPrefDataStub = new HcpPreferenceDataWithVersion();

            return new OfficePersister.XmlContentVersion
            {
                XmlSrcMajorVersion = int.Parse(doc.Descendants("MajorVersion").Single().Value, CultureInfo.InvariantCulture),
                XmlSrcMinorVersion = int.Parse(doc.Descendants("MinorVersion").Single().Value, CultureInfo.InvariantCulture),
                TargetClassMajorVersion = hcpPrefDataStub.MajorVersion,
                TargetClassMinorVersion = hcpPrefDataStub.MinorVersion
            };
        }
    }
}
