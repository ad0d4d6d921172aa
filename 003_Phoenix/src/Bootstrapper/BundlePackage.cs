/*
 * Wraps a WiX package description, passing its fixed fields through and adding settable
 * install-time state that Bundle and later stages fill in. HasBeenInstalled decides whether a
 * related bundle depends on this package. It searches the Windows Installer dependency registry
 * under HKEY_CLASSES_ROOT for a provider entry whose dependents include that bundle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using WixToolset.BootstrapperApplicationApi;

namespace Phoenix.Bootstrapper
{
    public class BundlePackage
    {
        private readonly IPackageInfo packageInfo;

        /// <summary>
        /// Both default to true; Bundle's constructor overwrites them from the package settings.
        /// </summary>
        public bool DefaultChecked { get; set; } = true;
        public bool ForceDefault { get; set; } = true;
        public IEnumerable<string> Payload { get; set; } = Enumerable.Empty<string>();

        public BundlePackage(IPackageInfo package)
        {
            this.packageInfo = package;
            // Each package gets its own fresh HandledBundle, so execution tracking is never shared
            // between packages.
            this.Handling = new HandledBundle();
        }

        public string Id => this.packageInfo.Id;
        public string DisplayName => this.packageInfo.DisplayName;
        public string Description => this.packageInfo.Description;
        public string ProductCode => this.packageInfo.ProductCode;
        public string UpgradeCode => this.packageInfo.UpgradeCode;
        public string Version => this.packageInfo.Version;
        public long PackageSize { get; set; }
        public long InstalledSize { get; set; }
        public bool Permanent => this.packageInfo.Permanent;
        public bool Vital => this.packageInfo.Vital;
        public bool PrereqPackage => this.packageInfo.PrereqPackage;
        public PackageType Type => this.packageInfo.Type;
        public string InstallCondition => this.packageInfo.InstallCondition;

        public bool Optional { get; set; }
        public bool VisibleInUI { get; set; }
        public bool SilentPrerequisite { get; set; }
        public string RelatedVersion { get; set; }
        public string RelatedProductCode { get; set; }
        public PackageState CurrentInstallState { get; set; }
        public RequestState RequestedInstallState { get; set; }
        public HandledBundle Handling { get; set; }
        public int SortOrder { get; set; }

        public bool HasBeenInstalled(string bundleId)
        {
            // RelatedProductCode is checked before ProductCode, and either one listing the bundle
            // as a dependent is enough.
            return IsPackageReferencedBy(RelatedProductCode, bundleId) ||
                   IsPackageReferencedBy(ProductCode, bundleId);
        }

        public bool HasBeenInstalled(List<RelatedBundle> relatedBundles)
        {
            // True if any related bundle's BundleId is registered as a dependent; an empty list
            // gives false.
            return relatedBundles.Any(rb => this.HasBeenInstalled(rb.BundleId));
        }

        /// <summary>
        /// Both codes must be non-empty, otherwise this returns false without touching the
        /// registry. Each subkey under Installer\Dependencies is opened, and its default value is
        /// compared to productCode exactly, case included. On a match, the presence of a
        /// Dependents\providerKey subkey means the dependency is registered.
        /// </summary>
        public bool IsPackageReferencedBy(string productCode, string providerKey)
        {
            if (!string.IsNullOrEmpty(productCode) && !string.IsNullOrEmpty(providerKey))
            {
                var registryDependencies = Registry.ClassesRoot?.OpenSubKey("Installer\\Dependencies");
                // A missing Dependencies key yields an empty array, so the loop does nothing and
                // the result is false.
                foreach (var dependency in registryDependencies?.GetSubKeyNames() ?? new string[0])
                {
                    var regKey_dependency = registryDependencies.OpenSubKey(dependency);
                    var productName = regKey_dependency.GetValue(null).ToString();
                    if (productName == productCode)
                    {
                        var regKey_dependents = regKey_dependency.OpenSubKey("Dependents");
                        var regKey_providerKey = regKey_dependents?.OpenSubKey(providerKey);
                        if (regKey_providerKey != null)
                            return true;
                    }
                }
            }
            return false;
        }
    }
}
