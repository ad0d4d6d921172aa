using System.IO.Compression;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using DryIoc;
using DryIoc.Microsoft.DependencyInjection;
using Syrora.OneApp.Lib.Hal.Wrapper;
using Syrora.MpConfig.Composition;
using Syrora.MpConfig.Core;
using OneAppCloudServices;
using Syrora.OneApp.Lib.Hal.Pcs.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ChangeDetection;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Module.WFU.Core.Composition;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability;
using Syrora.OneApp.Module.WFU.Core.UpdatePackageBuilder;
using Syrora.OneApp.Module.WFU.Core.UpdatePreparation;

namespace OneApp.Modules.Tests;

public sealed class WfuJobTests
{
    [Fact]
    public async Task UpdateForThePairedHearingAidIsFoundConsentRegisteredAndItsPackageDownloadedAndUnpacked()
    {
        using var host = new AppHost();
        using var firmwareService = new FirmwareUpdateServer(AppHost.FreePort());
        using var packageService = new PackageConfigurationServer.StandIn.PackageConfigurationServer(PcsSecret);
        host.Cloud.SetCapability("Wfu", "{\"dfu\":{\"endpoint\":\"" + firmwareService.BaseAddress + "\"}}");
        host.Cloud.SetCapability("Pcs", "{\"base_url\":\"" + packageService.BaseAddress + "\",\"client_secret\":\"" + PcsSecret + "\"}");
        // An update for the hearing aid's model (the instrument stand-in: brand 2, model 101, generic model 7).
        firmwareService.PublishPackage(101, "fw-3.2.zip", Availability("pkg-32"), Package("PRIMARY-IMAGE", "MAINTENANCE-IMAGE"));
        // The hearing aid's release package (generic model 7, version 1.2.3) on the package service.
        packageService.Publish("releasepackageconfigurations", "GM7", "1.2.3",
            ConfigurationPackage("GM7", "1.2.3", new XElement("HardwareValues")),
            new Dictionary<string, string> { ["PackageUidBase16"] = "7", ["HearingDeviceType"] = "HI" },
            new[] { new Dictionary<string, string> { ["internalInstrumentModel"] = "TestModel", ["internalInstrumentModelUid"] = "101",
                ["internalInstrumentBrand"] = "TestBrand", ["internalInstrumentBrandUid"] = "2", ["internalInstrumentFamily"] = "TestFamily" } });
        // The HAL wrapper (026) as the app composes it (155): its package installer (PCS) and fitting data backups, the
        // session with the paired hearing aid (the instrument stand-in).
        var aids = new HearingAidsOnThePhone(host);
        // The aid runs primary application 3.1.0 (NVRAM file 13 at 22, see HalInstrumentModel), new enough for updates
        // from the app, older than the UTL services.
        aids.Device.WriteNvramFile(13, 22, [3, 1, 0]);
        _ = new HearingInstrument.StandIn.HearingInstrumentRemoteControl(aids.Device, new Dictionary<int, (byte, string, bool, bool)> { [0] = (1, "General", false, true) },
            mainRange: (0, 20), streamingRange: (-6, 6), tinnitusRange: (-10, 0));
        WfuCoreComposition.Configure(host.Container);
        // As the app's start (155 App): the HAL's data folder (next to the phone's documents folder) is prepared.
        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify));
        host.Resolve<Syrora.OneApp.Lib.Hal.Session.Contracts.IHalInitializer>().Initialize();
        ConfigurationDatabase.Open(host.Container);
        host.StartServices();
        // The app watches for updates from its start; the hearing aid is paired then.
        var availableSoon = host.Resolve<IUpdateAvailabilityTracker>().FirstAsync(isAvailable => isAvailable).Timeout(TimeSpan.FromSeconds(60)).ToTask();
        await aids.PairAndActivateAsync();
        var instrument = host.Resolve<ISessionStateTracker>().CurrentState.SelectedHearingInstruments.Left;

        var available = await availableSoon;
        var availability = host.Resolve<IUpdateAvailabilityDataHolder>().GetData();
        var (side, updateData) = await host.Resolve<IUpdatePreparationWorker>().PrepareUpdateAsync(instrument, availability, CancellationToken.None);
        var package = await host.Resolve<IFirmwareUpdatePackageBuilder>().CreateFirmwareUpdatePackageAsync(updateData);

        Assert.True(available);
        Assert.Equal(Side.Left, side);
        Assert.Equal("pkg-32", updateData.UpdateAvailableNetworkData.UpdatePackageUid);
        Assert.Contains(firmwareService.Received, request => request.Path == "v2/wfu/update-consent");
        Assert.Contains("/packages/GM7/1.2.3", packageService.Requests);
        Assert.Equal("20264711", package.SerialNumber);
        Assert.Equal("PRIMARY-IMAGE", package.FirmwarePackageContent.PrimaryAppJson);
        Assert.Equal("MAINTENANCE-IMAGE", package.FirmwarePackageContent.MaintenanceAppJson);
    }

    private static JsonObject Availability(string packageUid) => new()
    {
        ["UpdatePackageUid"] = packageUid,
        ["ProductCategory"] = "HI",
        ["InternalInstrumentBrand"] = 2,
        ["InternalInstrumentModel"] = 101,
        ["BrandedProductModelVersion"] = 1,
        ["GenericModel"] = 7,
        ["GenericModelVersion"] = 1,
        ["HardwarePlatformConfiguration"] = 3,
        ["HardwarePlatformConfigurationVersion"] = 1,
        ["PrimaryAppVersion"] = "[3,2,0]",
        ["MaintenanceAppVersion"] = "[1,0,0]",
        ["ApplicationVersion"] = "1.2.3",
        ["ReleasePackageVersion"] = "[3,2]",
        ["MarketInfo"] = "GB",
        ["ReleaseNote"] = "Better sound",
        ["SoftwareRevisionString"] = "[3,2,0]",
        ["AdditionalUpdatesAvailable"] = false
    };

    private static byte[] Package(string primary, string maintenance)
    {
        using var stream = new MemoryStream();
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, leaveOpen: true))
        {
            Write(zip, "Primary/app.json", primary);
            Write(zip, "Maintenance/app.json", maintenance);
        }

        return stream.ToArray();
    }

    private static void Write(ZipArchive zip, string name, string content)
    {
        using var writer = new StreamWriter(zip.CreateEntry(name).Open());
        writer.Write(content);
    }

    private const string PcsSecret = "pcs-reader-secret";

    /// <summary>A configuration package as the package service ships it: index.xml naming it and its documents (a document
    /// given a version carries it in the index).</summary>
    private static byte[] ConfigurationPackage(string name, string version, params XElement[] documents)
    {
        using var stream = new MemoryStream();
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, leaveOpen: true))
        {
            Write(zip, "index.xml", new XElement("Index", new XAttribute("PackageName", name), new XAttribute("PackageVersion", version),
                new XElement("ReferencedDocuments", documents.Select(d => new XElement("Document", d.Name.LocalName + ".xml", new XAttribute("Id", d.Name.LocalName),
                    d.Attribute("DocumentVersion") is { } v ? new XAttribute("Version", v.Value) : null)))).ToString());
            foreach (var document in documents)
                Write(zip, document.Name.LocalName + ".xml", new XElement(document.Name, document.Nodes()).ToString());
        }

        return stream.ToArray();
    }

    /// <summary>
    /// The app's configuration database (MpConfig, in the HAL's data folder) with the base configuration the shipped
    /// database holds, written by MpConfig's own package writer. The product's document key (Key.bin) is not shipped:
    /// the database is written and read with a key made for the test run.
    /// </summary>
    private static class ConfigurationDatabase
    {
        public static void Open(DryIoc.IContainer container)
        {
            container.Unregister<INamedClass<IDecrypter>>();
            container.RegisterDelegate<INamedClass<IDecrypter>>(_ => new NamedClass<IDecrypter>(() => new RunKeyDecrypter(), "MpConfig"));
            container.RegisterDelegate<INamedClass<IDecrypter>>(_ => new NamedClass<IDecrypter>(() => new DecrypterDeprecated(), "MpConfig.Deprecated"));
            var writer = ((IServiceProvider)container).GetRequiredService<IConfigurationBackendUpdaterService>("MpConfig");
            var result = writer.AddPackage(new ZipArchive(new MemoryStream(ConfigurationPackage("HearingSystemConfiguration", "1.0",
                new XElement("FullPortfolio", new XAttribute("DocumentVersion", "")),
                new XElement("HardwareValues", new XAttribute("DocumentVersion", "")),
                new XElement("HiidInterfaceVersions", new XAttribute("DocumentVersion", ""), new XElement("HiidInterfaceVersion", new XAttribute("Version", "1.0"))),
                new XElement("UtlServiceContracts.InstalledContracts", new XAttribute("DocumentVersion", ""))))));
            Assert.Equal(AddPackageStatus.Success, result.Status);
        }

        /// <summary>AES-CBC with the IV in front, as the product's decrypter lays documents out.</summary>
        private sealed class RunKeyDecrypter : IDecrypter
        {
            private static readonly byte[] Key = System.Security.Cryptography.RandomNumberGenerator.GetBytes(32);

            public Stream Decrypt(Stream encrypted)
            {
                using var ms = new MemoryStream();
                encrypted.CopyTo(ms);
                return new MemoryStream(Decrypt(ms.ToArray()));
            }

            public byte[] Decrypt(byte[] encrypted)
            {
                using var aes = System.Security.Cryptography.Aes.Create();
                aes.Key = Key;
                return aes.DecryptCbc(encrypted.AsSpan(16), encrypted.AsSpan(0, 16));
            }

            public byte[] Encrypt(byte[] plain)
            {
                using var aes = System.Security.Cryptography.Aes.Create();
                aes.Key = Key;
                aes.GenerateIV();
                return aes.IV.Concat(aes.EncryptCbc(plain, aes.IV)).ToArray();
            }
        }
    }
}
