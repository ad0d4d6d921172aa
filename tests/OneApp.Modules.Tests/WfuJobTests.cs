using System.IO.Compression;
using System.Reactive.Linq;
using System.Text.Json.Nodes;
using DryIoc;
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
        host.Cloud.SetCapability("Wfu", "{\"dfu\":{\"endpoint\":\"" + firmwareService.BaseAddress + "\"}}");
        firmwareService.PublishPackage(21, "fw-3.2.zip", Availability("pkg-32"), Package("PRIMARY-IMAGE", "MAINTENANCE-IMAGE"));
        var instrument = new Instrument(Side.Left, "port-L", new Identification("SN-100", 5, 21), new Firmware(new Version(3, 1)));
        var session = new InstrumentSession(instrument);
        WfuCoreComposition.Configure(host.Container);
        host.Container.RegisterInstance<ISessionStateTracker>(session);
        host.Container.RegisterInstance<IHiChangeDetector>(session);
        host.Container.RegisterInstance<IDeviceInfo>(new PhoneDeviceInfo());
        host.Container.RegisterInstance<IReleasePackageInstaller>(new PhonePackageInstaller());
        host.Container.RegisterInstance<IFittingDataBackupRepository>(new NoFittingBackups());
        host.StartServices();

        var available = await host.Resolve<IUpdateAvailabilityTracker>().FirstAsync(isAvailable => isAvailable).Timeout(TimeSpan.FromSeconds(60));
        var availability = host.Resolve<IUpdateAvailabilityDataHolder>().GetData();
        var (side, updateData) = await host.Resolve<IUpdatePreparationWorker>().PrepareUpdateAsync(instrument, availability, CancellationToken.None);
        var package = await host.Resolve<IFirmwareUpdatePackageBuilder>().CreateFirmwareUpdatePackageAsync(updateData);

        Assert.True(available);
        Assert.Equal(Side.Left, side);
        Assert.Equal("pkg-32", updateData.UpdateAvailableNetworkData.UpdatePackageUid);
        Assert.Contains(firmwareService.Received, request => request.Path == "v2/wfu/update-consent");
        Assert.Equal("SN-100", package.SerialNumber);
        Assert.Equal("PRIMARY-IMAGE", package.FirmwarePackageContent.PrimaryAppJson);
        Assert.Equal("MAINTENANCE-IMAGE", package.FirmwarePackageContent.MaintenanceAppJson);
    }

    private static JsonObject Availability(string packageUid) => new()
    {
        ["UpdatePackageUid"] = packageUid,
        ["ProductCategory"] = "HI",
        ["InternalInstrumentBrand"] = 5,
        ["InternalInstrumentModel"] = 21,
        ["BrandedProductModelVersion"] = 4,
        ["GenericModel"] = 7,
        ["GenericModelVersion"] = 2,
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

    /// <summary>The release package the instruments need is on the phone already (the HAL's package store, 026).</summary>
    private sealed class PhonePackageInstaller : IReleasePackageInstaller
    {
        public Task<bool> EnsureReleasePackageInstalled(IHearingInstrument hearingInstrument) => Task.FromResult(true);
    }

    private sealed class NoFittingBackups : IFittingDataBackupRepository
    {
        public Task<bool> HasStoredFittingData(string serialNumber, Guid updateToken) => Task.FromResult(false);

        public bool TryRemoveFittingDataBackup(string serialNumber, Guid? updateToken) => false;
    }
}
