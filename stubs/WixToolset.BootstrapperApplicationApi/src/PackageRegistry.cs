// Stand-in for the machine state the Burn engine reads and writes (installed products and bundle registrations), kept in an XML file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace WixToolset.BootstrapperApplicationApi
{
    public sealed class PackageRegistry
    {
        private readonly string path;

        public PackageRegistry(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// The registry of this machine, shared by every bundle run on it.
        /// </summary>
        public static PackageRegistry ForMachine() =>
            new PackageRegistry(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "WixStandInEngine", "registry.xml"));

        public sealed class Entry
        {
            public string Id { get; set; }
            public string Code { get; set; }
            public string UpgradeCode { get; set; }
            public string Version { get; set; }
        }

        public IReadOnlyList<Entry> Products => Read("Product");

        public IReadOnlyList<Entry> Bundles => Read("Bundle");

        public bool IsPresent(IPackageInfo package) =>
            Products.Any(p => string.IsNullOrEmpty(package.ProductCode) ? p.Id == package.Id : p.Code == package.ProductCode);

        /// <summary>
        /// An installed product of the same upgrade code but another product code: the package upgrades it.
        /// </summary>
        public Entry RelatedProduct(IPackageInfo package) =>
            string.IsNullOrEmpty(package.UpgradeCode) ? null : Products.FirstOrDefault(p => p.UpgradeCode == package.UpgradeCode && p.Code != package.ProductCode);

        public IEnumerable<Entry> RelatedBundles(IBundleInfo bundle) =>
            string.IsNullOrEmpty(bundle.UpgradeCode) ? Enumerable.Empty<Entry>() : Bundles.Where(b => b.UpgradeCode == bundle.UpgradeCode && b.Code != bundle.Id);

        public bool IsRegistered(IBundleInfo bundle) => Bundles.Any(b => b.Code == bundle.Id);

        /// <summary>
        /// Records the product and, as the engine does, registers the bundle as a dependent of it under
        /// HKCR\Installer\Dependencies\{product code}\Dependents\{bundle provider key}.
        /// </summary>
        public void AddProduct(IPackageInfo package, string dependentBundle)
        {
            RemoveProduct(package);
            Write("Product", new Entry { Id = package.Id, Code = package.ProductCode, UpgradeCode = package.UpgradeCode, Version = package.Version }, null);
            if (!string.IsNullOrEmpty(package.ProductCode))
            {
                using (var dependency = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(DependencyKey(package)))
                {
                    dependency.SetValue(null, package.ProductCode);
                    dependency.CreateSubKey(@"Dependents\" + dependentBundle)?.Dispose();
                }
            }
        }

        public void RemoveProduct(IPackageInfo package)
        {
            Write("Product", null, p => string.IsNullOrEmpty(package.ProductCode) ? p.Id == package.Id : p.Code == package.ProductCode || (p.UpgradeCode == package.UpgradeCode && p.Id == package.Id));
            if (!string.IsNullOrEmpty(package.ProductCode))
            {
                Microsoft.Win32.Registry.ClassesRoot.DeleteSubKeyTree(DependencyKey(package), false);
            }
        }

        private static string DependencyKey(IPackageInfo package) => @"Installer\Dependencies\" + package.ProductCode;

        public void RegisterBundle(IBundleInfo bundle) =>
            Write("Bundle", new Entry { Id = bundle.Name, Code = bundle.Id, UpgradeCode = bundle.UpgradeCode, Version = bundle.Version }, b => b.Code == bundle.Id);

        public void UnregisterBundle(string bundleId) => Write("Bundle", null, b => b.Code == bundleId);

        private IReadOnlyList<Entry> Read(string kind)
        {
            if (!File.Exists(path))
            {
                return new List<Entry>();
            }

            return XDocument.Load(path).Root.Elements(kind).Select(x => new Entry
            {
                Id = (string)x.Attribute("Id"),
                Code = (string)x.Attribute("Code"),
                UpgradeCode = (string)x.Attribute("UpgradeCode"),
                Version = (string)x.Attribute("Version"),
            }).ToList();
        }

        private void Write(string kind, Entry add, Func<Entry, bool> remove)
        {
            var document = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("Registry"));
            foreach (var element in document.Root.Elements(kind).ToList())
            {
                var entry = new Entry { Id = (string)element.Attribute("Id"), Code = (string)element.Attribute("Code"), UpgradeCode = (string)element.Attribute("UpgradeCode") };
                if (remove != null && remove(entry))
                {
                    element.Remove();
                }
            }

            if (add != null)
            {
                document.Root.Add(new XElement(kind,
                    new XAttribute("Id", add.Id ?? string.Empty), new XAttribute("Code", add.Code ?? string.Empty),
                    new XAttribute("UpgradeCode", add.UpgradeCode ?? string.Empty), new XAttribute("Version", add.Version ?? string.Empty)));
            }

            Directory.CreateDirectory(Path.GetDirectoryName(path));
            document.Save(path);
        }
    }
}
