/*
 * Checks how the HIID and contract updaters report a package that the loopback server's catalog
 * lists but serves no content for. The constructor opens a store against the server and installs a
 * base package whose documents the updaters extend. Dispose releases the store before the server.
 */
using System.IO.Compression;
using System.Xml.Linq;
using Syrora.MpConfig;
using Syrora.MpConfig.Core;

namespace DeviceLayer.Config.Tests;

/// <summary>
/// A package the server's catalog lists but whose download it answers with 404 (a stale catalog).
/// </summary>
public sealed class PackageNotFoundTests : IDisposable
{
    private readonly PackageConfigurationServer.StandIn.PackageConfigurationServer server = new(ConfigurationStore.ReaderSecret);
    private readonly ConfigurationStore store;

    public PackageNotFoundTests()
    {
        store = new ConfigurationStore(server.BaseAddress, ConfigurationStore.ReaderSecret);
        var basePackage = ConfigurationStore.Package("HearingSystemConfiguration", "1.0",
            ("HiidInterfaceVersions", "", new XElement("HiidInterfaceVersions")),
            ("UtlServiceContracts.InstalledContracts", "", new XElement("UtlServiceContracts")));
        // The base configuration must be in the database before either updater runs.
        store.Get<IConfigurationBackendUpdaterService>("MpConfig").AddPackage(new ZipArchive(new MemoryStream(basePackage)));
    }

    [Fact]
    public async Task A_listed_package_the_server_answers_404_for_is_reported_not_found()
    {
        // Published with no package bytes, so the catalog entry exists but the download has
        // nothing to return.
        server.Publish("hiidpackageconfigurations", "HiidPackage", "2.3", null);
        server.Publish("utlservicecontractsconfigurations", "FittingService", "1.2", null,
            new Dictionary<string, string> { ["PackageUidBase16"] = "1A" });

        var hiid = await store.Get<IHiidPackageUpdater>().EnsureHiidPackageAvailability(new Version(2, 3));
        // 0x1A is the uid the catalog entry gives in base 16 as "1A".
        var contract = await store.Get<IUtlContractsUpdater>().EnsureUtlContractAvailability(0x1Au, new Version(1, 2));

        // Shows the HIID download was attempted, so NotFound comes from the download answer and
        // not from a missing catalog entry.
        Assert.Contains(server.Requests, r => r == "/packages/HiidPackage/2.3");
        Assert.Equal((false, PackageAvailabilityStatus.NotFound), (hiid.Succeeded, hiid.Result.Status));
        Assert.Equal((false, PackageAvailabilityStatus.NotFound), (contract.Succeeded, contract.Result.Status));
    }

    public void Dispose()
    {
        store.Dispose();
        server.Dispose();
    }
}
