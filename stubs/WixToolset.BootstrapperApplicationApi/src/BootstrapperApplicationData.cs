// Stand-in for WixToolset.BootstrapperApplicationApi: the bundle and package data the engine writes beside the application.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace WixToolset.BootstrapperApplicationApi
{
    public interface IBootstrapperApplicationData
    {
        FileInfo BADataFile { get; }
        IBundleInfo Bundle { get; }
    }

    public interface IBundleInfo
    {
        string Name { get; }
        string Id { get; }
        string Version { get; }
        string UpgradeCode { get; }
        bool PerMachine { get; }
        IDictionary<string, IPackageInfo> Packages { get; }
    }

    public interface IPackageInfo
    {
        string Id { get; }
        string DisplayName { get; }
        string Description { get; }
        string ProductCode { get; }
        string UpgradeCode { get; }
        string Version { get; }
        bool Permanent { get; }
        bool Vital { get; }
        bool PrereqPackage { get; }
        PackageType Type { get; }
        string InstallCondition { get; }
    }

    public sealed class BootstrapperApplicationData : IBootstrapperApplicationData
    {
        public static readonly XNamespace Namespace = "http://wixtoolset.org/schemas/v4/BootstrapperApplicationData";

        public BootstrapperApplicationData()
            : this(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BootstrapperApplicationData.xml")))
        {
        }

        public BootstrapperApplicationData(FileInfo baDataFile)
        {
            BADataFile = baDataFile;
            var root = XDocument.Load(baDataFile.FullName).Root;
            var bundle = root.Element(Namespace + "WixBundleProperties");
            var prereqs = new HashSet<string>(root.Elements(Namespace + "WixMbaPrereqInformation").Select(x => (string)x.Attribute("PackageId")));
            var packages = root.Elements(Namespace + "WixPackageProperties").Select(x => (IPackageInfo)new PackageInfo(x, prereqs.Contains((string)x.Attribute("Package"))));
            Bundle = new BundleInfo(bundle, packages.ToDictionary(p => p.Id));
        }

        public FileInfo BADataFile { get; }

        public IBundleInfo Bundle { get; }

        internal static bool YesNo(XAttribute attribute) =>
            attribute != null && (attribute.Value.Equals("yes", StringComparison.OrdinalIgnoreCase) || attribute.Value.Equals("true", StringComparison.OrdinalIgnoreCase));

        private sealed class BundleInfo : IBundleInfo
        {
            public BundleInfo(XElement element, IDictionary<string, IPackageInfo> packages)
            {
                Name = (string)element?.Attribute("DisplayName");
                Id = (string)element?.Attribute("Id");
                Version = (string)element?.Attribute("Version") ?? "0.0.0.0";
                UpgradeCode = (string)element?.Attribute("UpgradeCode");
                PerMachine = YesNo(element?.Attribute("PerMachine"));
                Packages = packages;
            }

            public string Name { get; }
            public string Id { get; }
            public string Version { get; }
            public string UpgradeCode { get; }
            public bool PerMachine { get; }
            public IDictionary<string, IPackageInfo> Packages { get; }
        }

        private sealed class PackageInfo : IPackageInfo
        {
            public PackageInfo(XElement element, bool prereqPackage)
            {
                Id = (string)element.Attribute("Package");
                DisplayName = (string)element.Attribute("DisplayName");
                Description = (string)element.Attribute("Description");
                ProductCode = (string)element.Attribute("ProductCode");
                UpgradeCode = (string)element.Attribute("UpgradeCode");
                Version = (string)element.Attribute("Version");
                Permanent = YesNo(element.Attribute("Permanent"));
                Vital = YesNo(element.Attribute("Vital"));
                InstallCondition = (string)element.Attribute("InstallCondition");
                Type = Enum.TryParse((string)element.Attribute("PackageType"), true, out PackageType type) ? type : PackageType.Unknown;
                PrereqPackage = prereqPackage;
            }

            public string Id { get; }
            public string DisplayName { get; }
            public string Description { get; }
            public string ProductCode { get; }
            public string UpgradeCode { get; }
            public string Version { get; }
            public bool Permanent { get; }
            public bool Vital { get; }
            public bool PrereqPackage { get; }
            public PackageType Type { get; }
            public string InstallCondition { get; }
        }
    }
}
