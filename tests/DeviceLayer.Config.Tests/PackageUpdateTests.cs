/*
 * Runs the package updaters end to end against a loopback package server. Each test publishes
 * packages, opens stores whose databases start from the same base package, and calls an updater.
 * It then checks the result, the requests the server received, and what the database holds. Stores
 * are kept in a list so Dispose can release them all before the server. The tests cover release,
 * HIID and contract installs, repeat requests, unknown versions, a refused reader secret, and
 * duplicate and index-less packages. They also cover a database row with no version.
 */
using System.IO.Compression;
using System.Xml.Linq;
using PackageConfigurationServer.StandIn;
using Syrora.MpConfig;
using Syrora.MpConfig.Core;

namespace DeviceLayer.Config.Tests;

/// <summary>
/// Package updates and instrument-model queries over the configuration database, through the
/// MpConfig composition, with the package server on loopback.
/// </summary>
public sealed class PackageUpdateTests : IDisposable
{
    /// <summary>
    /// Matches the release package's uid, which is published in base 16 as "2A" (0x2A = 42).
    /// </summary>
    private const uint GenericModelUid = 0x2A;

    private readonly PackageConfigurationServer.StandIn.PackageConfigurationServer server = new(ConfigurationStore.ReaderSecret);
    /// <summary>
    /// Holds every store NewStore makes, so all are disposed together at the end of each test.
    /// </summary>
    private readonly List<ConfigurationStore> stores = new();

    /// <summary>
    /// Each call makes a new temporary database and installs the base package; the empty-string
    /// versions write an empty Version attribute for those documents.
    /// </summary>
    private ConfigurationStore NewStore(string readerSecret = ConfigurationStore.ReaderSecret)
    {
        var store = new ConfigurationStore(server.BaseAddress, readerSecret);
        stores.Add(store);
        // The base configuration the updaters extend, written by the code's own writer.
        var updater = store.Get<IConfigurationBackendUpdaterService>("MpConfig");
        var basePackage = ConfigurationStore.Package("HearingSystemConfiguration", "1.0",
            ("FullPortfolio", "", new XElement("FullPortfolio")),
            ("HardwareValues", "", new XElement("HardwareValues")),
            ("HiidInterfaceVersions", "", new XElement("HiidInterfaceVersions", new XElement("HiidInterfaceVersion", new XAttribute("Version", "1.0")))),
            ("UtlServiceContracts.InstalledContracts", "", new XElement("UtlServiceContracts")));
        // Fails the test early if the base configuration cannot be installed.
        Assert.Equal(AddPackageStatus.Success, updater.AddPackage(new ZipArchive(new MemoryStream(basePackage))).Status);
        return store;
    }

    private void PublishReleasePackage()
    {
        // A release package for uid 0x2A, version 1.2.3, with one HardwareValues document. Its
        // catalog metadata names one instrument model, Alpha with uid 101, in brand BrandA with
        // uid 7.
        var package = ConfigurationStore.Package("GM1", "1.2.3",
            ("HardwareValues", null, new XElement("HardwareValues", new XElement("HardwareValue", new XAttribute("Id", "HV.Gain"), new XAttribute("Value", "30")))));
        server.Publish("releasepackageconfigurations", "GM1", "1.2.3", package,
            new Dictionary<string, string> { ["PackageUidBase16"] = "2A", ["HearingDeviceType"] = "HI" },
            new[]
            {
                new Dictionary<string, string>
                {
                    ["internalInstrumentModel"] = "Alpha", ["internalInstrumentModelUid"] = "101",
                    ["internalInstrumentBrand"] = "BrandA", ["internalInstrumentBrandUid"] = "7", ["internalInstrumentFamily"] = "FamilyA"
                }
            });
    }

    [Fact]
    public async Task Release_package_update_installs_the_model_that_the_instrument_model_queries_then_find()
    {
        PublishReleasePackage();
        var store = NewStore();

        // The request asks for 1.2, and the installed model reports 1.2.3, so the published
        // package matches on major and minor.
        var result = await store.Get<IReleasePackageUpdater>().EnsureReleasePackageAvailability(GenericModelUid, new Version(1, 2));

        Assert.True(result.Succeeded);
        Assert.True(result.Result.PackageInstalled);
        var hipcModel = store.Get<IQueryHipcModel>();
        var brand = Assert.Single(hipcModel.GetSupportedBrands());
        // Catalog names come back prefixed with their HIPC property path, and the uid is parsed
        // from "7".
        Assert.Equal(("HIPC.InternalInstrumentBrand.BrandA", 7u), (brand.InternalInstrumentBrandId, brand.InternalInstrumentBrandUid));
        var model = Assert.Single(hipcModel.GetAvailablePortfolio());
        Assert.Equal(("HIPC.InternalInstrumentModel.Alpha", new Version(1, 2, 3)), (model.InternalInstrumentModel, model.ReleasePackageVersion));
        // The documents went into the database encrypted: no plain XML in the file.
        var bytes = File.ReadAllBytes(Path.Combine(store.Folder, "HearingSystemConfiguration.sqlite3"));
        // The test decrypter writes documents encrypted, so a plain-text element name in the file
        // would mean a document was stored unencrypted.
        Assert.DoesNotContain("InternalInstrumentBrand", System.Text.Encoding.UTF8.GetString(bytes));
    }

    [Fact]
    public async Task Hiid_package_update_downloads_installs_and_records_the_interface_version()
    {
        var hiidPackage = ConfigurationStore.Package("HiidPackage", "2.3", ("HiidInterface", null, new XElement("HiidInterface", new XAttribute("Version", "2.3"))));
        server.Publish("hiidpackageconfigurations", "HiidPackage", "2.3", hiidPackage);
        var store = NewStore();
        var updater = store.Get<IHiidPackageUpdater>();

        var result = await updater.EnsureHiidPackageAvailability(new Version(2, 3));

        Assert.True(result.Succeeded);
        Assert.Equal(PackageAvailabilityStatus.Installed, result.Result.Status);
        var reader = store.Get<IConfigurationBackendReaderService>("MpConfig");
        // The interface document is stored under the Hiid prefix and read back by its version.
        Assert.Equal("2.3", reader.RetrieveDocument("Hiid.HiidInterface", new Version(2, 3)).Attribute("Version").Value);
        // The updater has appended 2.3 to the interface-version list, which the base package
        // started with 1.0.
        Assert.Contains(reader.RetrieveDocument("Hiid.HiidInterfaceVersions").Elements(), e => e.Attribute("Version").Value == "2.3");
    }

    [Fact]
    public async Task Utl_contract_update_installs_the_contract_and_records_it_as_installed()
    {
        // The category overload writes PackageCategory into the index.
        var contract = ConfigurationStore.Package("FittingService", "UtlServiceContracts", "1.2",
            ("UtlServiceContracts.FittingService", null, new XElement("Contract", new XAttribute("Name", "FittingService"))));
        server.Publish("utlservicecontractsconfigurations", "FittingService", "1.2", contract,
            new Dictionary<string, string> { ["PackageUidBase16"] = "1A" });
        var store = NewStore();
        var updater = store.Get<IUtlContractsUpdater>();

        var result = await updater.EnsureUtlContractAvailability(0x1Au, new Version(1, 2));
        // A second request for the same contract must succeed without installing again.
        var again = await updater.EnsureUtlContractAvailability(0x1Au, new Version(1, 2));

        Assert.True(result.Succeeded);
        Assert.True(result.Result.PackageInstalled);
        var installed = store.Get<IConfigurationBackendReaderService>("MpConfig").RetrieveDocument("UtlServiceContracts.InstalledContracts");
        var service = Assert.Single(installed.Elements("Service"));
        // The installed-contracts document gains one Service entry carrying the contract's name
        // and version.
        Assert.Equal(("FittingService", "1.2"), (service.Attribute("Name").Value, service.Element("Version").Value));
        Assert.Equal((true, false), (again.Succeeded, again.Result.PackageInstalled));
    }

    [Fact]
    public async Task Installed_release_package_is_reported_available_without_a_second_download()
    {
        PublishReleasePackage();
        var store = NewStore();
        var updater = store.Get<IReleasePackageUpdater>();
        await updater.EnsureReleasePackageAvailability(GenericModelUid, new Version(1, 2));
        // Counts package downloads after the first install, so the test can check that the repeat
        // makes none.
        var downloads = server.Requests.Count(r => r.StartsWith("/packages/"));

        var again = await updater.EnsureReleasePackageAvailability(GenericModelUid, new Version(1, 2));

        Assert.True(again.Succeeded);
        Assert.False(again.Result.PackageInstalled);
        Assert.Equal(downloads, server.Requests.Count(r => r.StartsWith("/packages/")));
    }

    [Fact]
    public async Task Unknown_versions_are_not_found_and_nothing_is_installed()
    {
        PublishReleasePackage();
        var store = NewStore();

        // Versions 9.9 and 7.0 are not in the catalog.
        var release = await store.Get<IReleasePackageUpdater>().EnsureReleasePackageAvailability(GenericModelUid, new Version(9, 9));
        var hiid = await store.Get<IHiidPackageUpdater>().EnsureHiidPackageAvailability(new Version(7, 0));

        Assert.Equal((false, PackageAvailabilityStatus.NotFound), (release.Succeeded, release.Result.Status));
        Assert.Equal((false, PackageAvailabilityStatus.NotFound), (hiid.Succeeded, hiid.Result.Status));
        // Nothing was installed, so no brand is known.
        Assert.Empty(store.Get<IQueryHipcModel>().GetSupportedBrands());
    }

    [Fact]
    public async Task Server_refusing_the_reader_secret_is_reported_as_an_error_with_the_query()
    {
        PublishReleasePackage();
        // This store sends a secret the server does not accept.
        var store = NewStore("wrong-secret");

        var result = await store.Get<IReleasePackageUpdater>().EnsureReleasePackageAvailability(GenericModelUid, new Version(1, 2));

        Assert.False(result.Succeeded);
        // A refused secret gives the enum's unknown-error value rather than NotFound, with the
        // failing query's details attached.
        Assert.Equal(PackageAvailabilityStatus.UnkownError, result.Result.Status);
        Assert.NotNull(result.AdditionalInformation.QueryErrorInformation);
        // The reported query URL lies under the server's base address.
        Assert.StartsWith(server.BaseAddress.ToString(), result.AdditionalInformation.QueryUrl.ToString());
    }

    [Fact]
    public void Adding_an_installed_package_again_reports_it_exists_and_releases_the_package_stream()
    {
        var updater = NewStore().Get<IConfigurationBackendUpdaterService>("MpConfig");
        // Same name and version as the base package already installed.
        var again = new MemoryStream(ConfigurationStore.Package("HearingSystemConfiguration", "1.0", ("FullPortfolio", "", new XElement("FullPortfolio"))));

        Assert.Equal(AddPackageStatus.AlreadyExists, updater.AddPackage(new ZipArchive(again)).Status);
        // A closed MemoryStream cannot be read, so this shows AddPackage disposed the archive and
        // its stream even though it added nothing.
        Assert.False(again.CanRead);
    }

    [Fact]
    public async Task A_package_without_an_index_fails_alone_in_a_batch()
    {
        // Publish returns the value that AddPackages takes and hands back as Item1 of each result.
        var good = server.Publish("releasepackageconfigurations", "GM1", "1.2.3", ConfigurationStore.Package("GM1", "1.2.3", ("HardwareValues", null, new XElement("HardwareValues"))));
        var noIndex = new MemoryStream();
        // An archive with one empty entry and no index.xml.
        using (var zip = new ZipArchive(noIndex, ZipArchiveMode.Create)) zip.CreateEntry("HardwareValues.xml");
        var bad = server.Publish("releasepackageconfigurations", "Broken", "1.0", noIndex.ToArray());
        var updater = NewStore().Get<IConfigurationBackendUpdaterService>("MpConfig");

        // The broken package comes first, so the good one's success shows one failure does not
        // stop the rest of the batch.
        var results = await updater.AddPackages(new[] { bad, good });

        Assert.Equal(AddPackageStatus.Success, results.Single(r => r.Item1 == good).Item2.Status);
        Assert.Equal(AddPackageStatus.Error, results.Single(r => r.Item1 == bad).Item2.Status);
    }

    [Fact]
    public void An_unversioned_package_in_the_database_is_found()
    {
        var store = NewStore();
        // Pooling is off so this connection releases the file when disposed instead of staying in
        // the pool.
        using (var connection = new Microsoft.Data.Sqlite.SqliteConnection($"Data Source={Path.Combine(store.Folder, "HearingSystemConfiguration.sqlite3")};Pooling=false;"))
        {
            connection.Open();
            // Writes a row for the base package name with a null version directly into the
            // Packages table.
            using var command = new Microsoft.Data.Sqlite.SqliteCommand("insert into Packages(PackageName, Version) values ('HearingSystemConfiguration', null)", connection);
            command.ExecuteNonQuery();
        }

        // Asked with no version and no category, the updater reports the package present.
        Assert.True(store.Get<IConfigurationBackendUpdaterService>("MpConfig").HasPackage("HearingSystemConfiguration", null, null));
    }

    public void Dispose()
    {
        // Stores are released before the server they point at.
        stores.ForEach(s => s.Dispose());
        server.Dispose();
    }
}
