using System.IO.Compression;
using System.Xml.Linq;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;
using Microsoft.Extensions.DependencyInjection;
using Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade;
using DeviceUpdateStatus = Syrora.MpHal.DeviceUpdateManager.DeviceUpdateStatus;
using IDeviceUpdateManager = Syrora.MpHal.DeviceUpdateManager.IDeviceUpdateManager;

namespace Phoenix.Managers.Tests;

/// <summary>An offline firmware upgrade of a wireless-upgradable hearing aid.</summary>
public partial class HearingAidFirmwareUpgradeTests
{
    /// <summary>
    /// The instrument speaks UTL on the wired programmer and its platform has a primary and a maintenance application
    /// (1.0.1), so the detection (209) takes it as wireless-upgradable. Its upgrade session takes the offline engine, which
    /// finds the package in the installation's package folder; the upgrade (225's executor) opens the device layer's update
    /// session on the instrument (its update service), registers the started update, which the offline engine leaves unsent,
    /// and applies the package's applications: the device layer reports the update in progress (the stand-in serves no DFU
    /// transfer, so the update goes no further).
    /// </summary>
    [Fact]
    public async Task AnOfflineUpgradeOfTheWirelessHearingAidAppliesItsPackage()
    {
        var folder = Directory.CreateTempSubdirectory("hifwu").FullName;
        Phoenix.Application.Tests.StartComposition.UseProgramSettings(("CommonApplicationData", folder));
        var host = DetectConnectTests.Compose(services => services.AddSingleton(DetectConnectTests.WpfOnly<Galmeria.Phoenix.CommonUI.Support.IKnowConnectedSides>.Create()),
            constants: new Dictionary<string, object> { ["HWIP.BatteryLevelFittingThreshold"] = 10 }, instrumentModel: WirelessUtlModel);
        WithWirelessUtlHiid(host.Device);
        host.Medium.Port = "0";
        var instrument = await DetectConnectTests.DetectAsync(host);
        Assert.True(instrument.SupportsWirelessUpgrade);

        // The package's applications, as the device layer takes them (manifest and data).
        var app = System.Text.Encoding.UTF8.GetBytes($"{{\"packageManifest\":\"{Convert.ToBase64String([1, 2])}\",\"packageData\":\"{Convert.ToBase64String([3, 4, 5])}\"}}");
        var zip = new MemoryStream();
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
        {
            foreach (var (name, content) in PackageFiles)
            {
                using var entry = archive.CreateEntry(name).Open();
                entry.Write(name.EndsWith("app.duffy.json") ? app : content);
            }
        }

        File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "FirmwareUpdater", "FirmwarePackages")).FullName, "offline-1.json"), Newtonsoft.Json.JsonConvert.SerializeObject(new FirmwareUpdatePackage
        {
            UpdatePackageIdentificationData = new UpdatePackageIdentificationData { UpdatePackageUid = "offline-1", InternalInstrumentBrand = 2, InternalInstrumentModel = 101, FinalImageVersion = "1.0.0", PrimaryAppVersion = "1.0.0", MaintenanceAppVersion = "1.0.0" },
            ZipData = zip.ToArray(),
        }));
        var upgrade = host.Get<IHiUpgradeSessionInformationProvider>().SessionId;
        var manager = host.Get<IHiFirmwareUpgradeManager>();
        await manager.StartUpgradeSessionForDetected(DetectConnectTests.SessionId, upgrade, "detect-1", UpgradeScope.SameFirmware, false, UpdateMode.Offline, new Sideable<string> { Left = instrument.Serial }, false, CancellationToken.None);
        await host.Get<IActionQueue>().WaitForPendingActionsAsync(upgrade);

        var statuses = new System.Collections.Concurrent.ConcurrentQueue<DeviceUpdateStatus>();
        host.Get<IDeviceUpdateManager>().DeviceUpdateStatusChanged += (_, e) => statuses.Enqueue(e.Status);
        _ = manager.Upgrade(upgrade, "detect-1", [StrictSide.Left], host.Get<UpgradeFlowDecisionMaker>());
        await DeviceLayer.Managers.Tests.Host.WaitUntilAsync(() => statuses.Contains(DeviceUpdateStatus.UpdateInProgress));

        Assert.Equal([DeviceUpdateStatus.ReadyForUpdate, DeviceUpdateStatus.UpdateInProgress], statuses.Take(2));
        Assert.Contains((0x0200000Au, (byte)0x01), host.Device.Utl.Answered);
    }

    /// <summary>
    /// The model's HIID as its UTL instruments give it (by device info entry): the platform's primary and maintenance
    /// application versions in the platform entry, the fitting state in its own entry, and the entries the wired model
    /// keeps in its runtime NVRAM and files (application staging, wireless names, resident serial number) in entries of
    /// their own (keys 6 to 8).
    /// </summary>
    private static void WirelessUtlModel(DeviceLayer.Engines.Tests.ModelFixture model)
    {
        XElement Variable(XElement variable, int? address = null)
        {
            var copy = new XElement(variable.Name, variable.Attributes().Where(a => a.Name != "locInfo"));
            copy.SetAttributeValue("address", address ?? (int)variable.Attribute("address"));
            return copy;
        }

        XElement Entry(string name, object key, IEnumerable<XElement> variables) =>
            new("pack", new XAttribute("name", name), new XAttribute("category", "device_info_entry_pack"), new XAttribute("key", key), new XElement("variables", variables));

        var wired = DeviceLayer.Managers.Tests.InstrumentModel.HiidMemoryMap;
        IEnumerable<XElement> Variables(string view) => wired.Descendants("view").Single(v => (string)v.Attribute("name") == view).Element("variables").Elements();
        string[] parts = ["major", "minor", "revision"];
        XElement U8(string name, int address) => Variable(new XElement("variable", new XAttribute("name", name), new XAttribute("kind", "primitive"), new XAttribute("varInfo", "#p.u8"),
            new XAttribute("convInfo", "#p.same"), new XAttribute("extent", 8), new XAttribute("dimensions", ""), new XAttribute("distances", ""), new XAttribute("extents", ""), new XAttribute("prototype", "")), address);

        var map = DeviceLayer.Managers.Tests.InstrumentModel.UtlHiidMemoryMap();
        var hiid = map.Element("packs").Element("pack").Element("packs");
        hiid.Elements("pack").Single(p => (string)p.Attribute("name") == "PlatformVersionInfo").Element("variables")
            .Add(parts.Select((p, i) => U8("primary_app_" + p, 9 + i)), parts.Select((p, i) => U8("maintenance_app_" + p, 12 + i)));
        hiid.Add(Entry("ProductionStagingInfo", 3, [U8("fitting_state", 0)]));
        var staging = Variables("application_staging_xble").ToArray();
        map.Element("packs").Add(
            new XElement("pack", new XAttribute("name", "hiid_pack"), new XElement("packs", Entry("application_staging_xble", 6, staging.Select((v, i) => Variable(v, staging.Take(i).Sum(s => (int)s.Attribute("extent") / 8)))))),
            new XElement("pack", new XAttribute("name", "aufw_pack"), new XElement("packs",
                Entry("rf3_hiid_wireless", 7, Variables("rf3_hiid_wireless").Select(v => Variable(v))), Entry("resident_serial_number", 8, Variables("resident_serial_number").Select(v => Variable(v))))));
        model.HiidMemoryMap = map;

        var document = new XElement(DeviceLayer.Managers.Tests.InstrumentModel.HiidInterface.Document);
        document.Elements("HIIDEntry").Single(e => (string)e.Attribute("Name") == "PlatformVersionInfo").Add(
            new[] { "PrimaryAppVersion", "MaintenanceAppVersion" }.Select(name => new XElement("Property", new XAttribute("Name", name), new XAttribute("Type", "Version"), new XAttribute("KeyRef", "K2"), new XAttribute("Dimensions", "[3]"))));
        model.HiidInterface = new() { Version = DeviceLayer.Managers.Tests.InstrumentModel.HiidVersion, Document = document };
        var mappings = new XElement(DeviceLayer.Managers.Tests.InstrumentModel.HiidMappings);
        mappings.Descendants("Functions").Single().Add(new[] { ("PrimaryAppVersion", "primary_app"), ("MaintenanceAppVersion", "maintenance_app") }.Select(f =>
            new XElement("Function", new XAttribute("Name", f.Item1), new XAttribute("ReaderName", "ReadVersion"), new XElement("Inputs", new XElement("Input", new XAttribute("LinkValue", f.Item1))),
                new XElement("Outputs", parts.Select(p => new XElement("Output", new XAttribute("Register", $"hiid.PlatformVersionInfo.{f.Item2}_{p}"), new XAttribute("Name", p)))))));
        model.HiidMappings = mappings;
    }

    /// <summary>
    /// The instrument speaks UTL; its HIID as <see cref="WirelessUtlModel"/> reads it: applications 1.0.1 in the platform
    /// entry, the application staging (state Normal, its fitting id, fitted on the left, application Fitting) in file 14, the
    /// wireless names and the resident serial number from file 6.
    /// </summary>
    private static void WithWirelessUtlHiid(HearingInstrument.StandIn.HearingInstrumentDevice device)
    {
        device.Pif2FwVersion = HearingInstrument.StandIn.HearingInstrumentDevice.UtlProtocolVersion;
        device.WriteNvramFile(device.NvramFileNumber, 52, [0, 8]);
        device.WriteNvramFile(device.NvramFileNumber, 62, [0, 2, 0, 7, 0, 15]);
        device.WriteNvramFile(device.NvramFileNumber, 86, [0, 6, 0, 14, 0, 19, 0, 7, 0, 6, 0, 20, 0, 8, 0, 6, 0, 20]);
        device.WriteNvramFile(7, 9, [1, 0, 1, 1, 0, 1]);
        device.WriteNvramFile(14, 0, [0, .. Enumerable.Range(1, 16).Select(i => (byte)i), 1, 1]);
    }
}
