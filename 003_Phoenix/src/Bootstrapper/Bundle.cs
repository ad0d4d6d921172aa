/*
 * Builds the installer's model of a bundle from WiX bootstrapper data. The constructor reads the
 * BA data XML for bundle conditions and per-package sizes. It then merges a separate
 * packages-settings XML, keyed by package Id, to set UI flags, sort order and optional/default
 * state. Callers add related bundles to RelatedBundles, and the version helpers compare the
 * highest of their versions against given limits. SetOptional and SetDefaultChecked cascade a flag
 * through a package's Payload Ids, looking each Id up in BundlePackages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using WixToolset.BootstrapperApplicationApi;

namespace Phoenix.Bootstrapper
{
    public class Bundle
    {
        /// <summary>
        /// XML namespace of the BA data file. Element names in that file must be qualified with it,
        /// or the Descendants lookups find nothing.
        /// </summary>
        private readonly XNamespace ManifestNamespace = "http://wixtoolset.org/schemas/v4/BootstrapperApplicationData";

        public string DisplayName => BAManifest.Bundle.Name;

        public bool PerMachine => BAManifest.Bundle.PerMachine;


        public List<RelatedBundle> RelatedBundles = new List<RelatedBundle>();
        public List<BundleCondition> BundleConditions = new List<BundleCondition>();
        public List<BundlePackage> BundlePackages = new List<BundlePackage>();

        private IBootstrapperApplicationData BAManifest { get; set; }

        public Bundle(IBootstrapperApplicationData baManifest, XElement packagesSettings)
        {
            BAManifest = baManifest;

            // Loads the BA data file as raw XML so that WixBalCondition and WixPackageProperties
            // elements can be read directly.
            XElement manifest = XDocument.Load(baManifest.BADataFile.FullName)
                .Element(ManifestNamespace + "BootstrapperApplicationData");

            BundleConditions.AddRange(manifest.Descendants(ManifestNamespace + "WixBalCondition").Select(x => new BundleCondition(x)));

            foreach (var package in baManifest.Bundle.Packages)
            {
                BundlePackage bundlePackege = new BundlePackage( package.Value );

                // SingleOrDefault throws if two property elements share one Package value. No
                // match gives null, and the ?. chains below then turn both sizes into 0.
                XElement packageProps = manifest.Descendants(ManifestNamespace + "WixPackageProperties").SingleOrDefault(x => x.Attribute("Package").Value == package.Key);
                // long.TryParse(null) returns false, so a missing element or attribute yields 0,
                // as does non-numeric text.
                bundlePackege.PackageSize = long.TryParse(packageProps?.Attribute("PackageSize")?.Value, out long pSize) ? pSize : 0;
                bundlePackege.InstalledSize = long.TryParse(packageProps?.Attribute("InstalledSize")?.Value, out long iSize) ? iSize : 0;

                // Settings are matched by exact, case-sensitive Id. A package absent from
                // packagesSettings gets an empty Payload, Visible and SilentPrerequisite false,
                // SortOrder int.MaxValue, Optional false, and Default and ForceDefault true.
                XElement packageSettings = packagesSettings.Descendants("Package").SingleOrDefault(x => x.Attribute("Id").Value == package.Key);
                bundlePackege.Payload = packageSettings?.Descendants("Payload").Select(x => x.Attribute("Id")?.Value) ?? Enumerable.Empty<string>();
                bundlePackege.VisibleInUI = ParseBoolOrDefault(packageSettings?.Attribute("Visible"), defaultValue: false);
                bundlePackege.SilentPrerequisite = ParseBoolOrDefault(packageSettings?.Attribute("SilentPrerequisite"), defaultValue: false);
                bundlePackege.SortOrder = ParseIntOrDefault(packageSettings?.Attribute("SortOrder"), defaultValue: int.MaxValue);
                // The cascade uses GetPackage, so it reaches only payload packages already in
                // BundlePackages and overwrites their own values. Payload packages listed later
                // are not yet present, so their flags come from their own settings entry.
                SetOptional(bundlePackege, ParseBoolOrDefault(packageSettings?.Attribute("Optional"), defaultValue: false));
                SetDefaultChecked(bundlePackege, ParseBoolOrDefault(packageSettings?.Attribute("Default"), defaultValue: true));
                bundlePackege.ForceDefault = ParseBoolOrDefault(packageSettings?.Attribute("ForceDefault"), defaultValue: true);

                BundlePackages.Add( bundlePackege );
            }
        }

        /// <summary>
        /// Highest related-bundle version under VerUtil ordering, or null when RelatedBundles is
        /// empty.
        /// </summary>
        public string RelatedBundleVersion => RelatedBundles.Select(x => x.Version)
            .OrderByDescending(v => v, Comparer<string>.Create((a, b) => VerUtil.CompareStringVersions(a, b, allowNull: true)))
            .FirstOrDefault();

        public bool UpgradingRelatedBundle => RelatedBundles.Any();

        public bool RelatedBundleTooOld(string oldestVersion)
        {
            // A result of -1 means the newest related bundle is older than oldestVersion. With no
            // related bundles this returns false without comparing.
            return UpgradingRelatedBundle && VerUtil.CompareStringVersions(RelatedBundleVersion, oldestVersion, allowNull: true) == -1;
        }

        public bool RelatedBundleIsNewer(string actualVersion)
        {
            return UpgradingRelatedBundle && VerUtil.CompareStringVersions(RelatedBundleVersion, actualVersion, allowNull: true) == 1;
        }

        /// <summary>
        /// Case-insensitive lookup by Id. It returns null when no package matches and throws if two
        /// packages match ignoring case.
        /// </summary>
        public BundlePackage GetPackage(string Id)
        {
            return BundlePackages.SingleOrDefault(pkg => string.Equals(pkg.Id, Id, StringComparison.OrdinalIgnoreCase));
        }

        public void SetOptional(string packageId, bool select)
        {
            SetOptional(GetPackage(packageId), select);
        }

        /// <summary>
        /// A null package is ignored, so unknown Ids in a Payload list are skipped. Each payload Id
        /// is resolved and updated recursively, so nested payloads get the same value.
        /// </summary>
        public void SetOptional(BundlePackage package, bool select)
        {
            if (package != null)
            {
                package.Optional = select;

                foreach (var subPackage in package.Payload)
                {
                    SetOptional(subPackage, select);
                }
            }
        }

        public void SetDefaultChecked(string packageId, bool select)
        {
            SetDefaultChecked(GetPackage(packageId), select);
        }

        public void SetDefaultChecked(BundlePackage package, bool select)
        {
            if (package != null)
            {
                package.DefaultChecked = select;

                foreach (var subPackage in package.Payload)
                {
                    SetDefaultChecked(subPackage, select);
                }
            }
        }

        /// <summary>
        /// bool.TryParse accepts only true or false, ignoring case and surrounding whitespace; for
        /// example "1" or "yes" fall back to defaultValue.
        /// </summary>
        private bool ParseBoolOrDefault(XAttribute xAttribute, bool defaultValue)
        {
            if (xAttribute == null || !bool.TryParse(xAttribute.Value, out bool result))
                return defaultValue;

            return result;
        }

        /// <summary>
        /// Missing or non-numeric text, or a number outside int range, returns defaultValue.
        /// </summary>
        private int ParseIntOrDefault(XAttribute xAttribute, int defaultValue)
        {
            if (xAttribute == null || !int.TryParse(xAttribute.Value, out int result))
                return defaultValue;

            return result;
        }
    }
}
