/*
 * Each test composes a DryIoc container from the common and business-logic registrations and
 * resolves the office data-provider factory from it. Through Connect it opens an office system on
 * a fresh standalone SQLite database or an nhax file, named in the temp folder by a new GUID. It
 * writes clients or fitting session data, disconnects, then reconnects and reads them back, so the
 * asserted values come from the stored file. Connect asserts the module-connected status, so a
 * failed connection stops a test before any data is written.
 */
using Galmeria.Office.DataProvider;
using Galmeria.Phoenix.BusinessLogic.Office;
using DryIoc;
using DryIoc.Microsoft.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.Office.Tests;

public class OfficeDatabaseTests
{
    /// <summary>
    /// The start's registrations of the common services (284) and of the business logic (565: the office and the Noah module
    /// API among its assemblies), as the program's container builder runs them.
    /// </summary>
    private static IContainer Compose()
    {
        // The adapter lets the container take Microsoft service-collection registrations through
        // Populate below.
        var container = new Container().WithDependencyInjectionAdapter();
        var services = new ServiceCollection();
        // The common services go into a ServiceCollection, while the business logic registers
        // straight into the container.
        new Galmeria.Phoenix.Common.Composition.Windows.ContainerConfiguration().Configure(services);
        new Galmeria.Phoenix.BusinessLogic.Composition.ContainerConfiguration().Configure(container);
        // Registrations made on the ServiceCollection reach the container only here, so this runs
        // after both Configure calls.
        container.Populate(services);
        return container;
    }

    /// <summary>
    /// The connection string is a SQLite file path for Standalone, or a FilePath/AccessMode key
    /// string for Nhax.
    /// </summary>
    private static IOfficeSystem Connect(IContainer provider, string databasePath, DataProviderId dataProvider = DataProviderId.Standalone)
    {
        var officeSystem = provider.Resolve<IOasDataProviderFactory>().CreateOfficeSystem();
        var connectionKey = new ConnectionKey
        {
            Provider = dataProvider,
            ConnectionString = databasePath,
            UserName = "Fitter",
            ModuleId = 1,
            ApplicationGuid = Guid.NewGuid().ToString(),
        };
        officeSystem.Connect(connectionKey);
        // Connect reports its outcome on the key rather than by return value, so the status is
        // read back from connectionKey.
        Assert.Equal(OasConnectionStatus.ModuleConnected, connectionKey.OasConnectionStatus);
        return officeSystem;
    }

    [Fact]
    public void FittingSessionSavedInTheStandaloneDatabaseLoadsAgainAfterReconnecting()
    {
        string databasePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
        using var provider = Compose();
        // The standalone database file is created and initialized here; the Connect calls below
        // open this path.
        provider.Resolve<IDbInitialization>().InitializeStandaloneDatabase(
            new StandaloneDatabaseConfiguration { SqliteDatabasePath = databasePath }, new OfficeConfiguration());

        var factory = provider.Resolve<IOasDataProviderFactory>();
        var officeSystem = Connect(provider, databasePath);
        IClientManager clientManager = officeSystem.DataProvider.GetClientManager();
        IClientData client = clientManager.CreateClient();
        client.FirstName = "Ada";
        client.LastName = "Lovelace";
        // The saved client is taken from the return value; its ClientId is what makes it the
        // active client next.
        client = clientManager.SaveClientData(client);
        clientManager.SetActiveClient(client.ClientId);

        IFittingSession fittingSession = officeSystem.DataProvider.GetActiveClient().GetActiveFittingSession();
        // The active session is loaded before ActiveSession is filled in, and SaveActiveSession
        // writes it back to the database.
        fittingSession.LoadActiveSession();
        fittingSession.ActiveSession.SetItem(StrictSide.Left, factory.CreateDataItem(DataItemId.SelectionData, "left selection", 3, "selection"));
        fittingSession.ActiveSession.SetItem(StrictSide.Left, factory.CreateDataItem(DataItemId.FittingData, "left fitting", 3, "fitting"));
        fittingSession.ActiveSession.SessionSummary.SelectedInstruments[StrictSide.Left] = factory.CreateInstrumentSummary("Instrument", "1234");
        fittingSession.SaveActiveSession();
        // Disconnecting and connecting again makes the load below read from the database file.
        officeSystem.Disconnect();

        var reconnected = Connect(provider, databasePath);
        IClientManager reconnectedClients = reconnected.DataProvider.GetClientManager();
        // The new database holds exactly one client with one session; Single throws on zero or on
        // more.
        ISessionManager sessionManager = reconnectedClients.GetSessionManager(reconnectedClients.GetClientIds().Single());
        ISessionData loaded = sessionManager.LoadSessionData(sessionManager.GetSessionIds().Single());
        // The connection is closed before the database file is deleted.
        reconnected.Disconnect();
        File.Delete(databasePath);

        // The fitting item is the second item set on the left side; its data string has to survive
        // the round trip unchanged.
        Assert.Equal("left fitting", loaded.GetItem(StrictSide.Left, DataItemId.FittingData).Data);
    }

    [Fact]
    public void ALeftAudiogramLoadsAgainWithItsTransducerAndAudibleContrastThreshold()
    {
        string databasePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
        using var provider = Compose();
        provider.Resolve<IDbInitialization>().InitializeStandaloneDatabase(
            new StandaloneDatabaseConfiguration { SqliteDatabasePath = databasePath }, new OfficeConfiguration());

        var factory = provider.Resolve<IOasDataProviderFactory>();
        var officeSystem = Connect(provider, databasePath);
        IClientManager clientManager = officeSystem.DataProvider.GetClientManager();
        IClientData client = clientManager.CreateClient();
        client.FirstName = "Ada";
        client.LastName = "Lovelace";
        client = clientManager.SaveClientData(client);
        clientManager.SetActiveClient(client.ClientId);

        IFittingSession fittingSession = officeSystem.DataProvider.GetActiveClient().GetActiveFittingSession();
        fittingSession.LoadActiveSession();
        IAudiogramData audiogramData = factory.CreateAudiogramData();
        IAudiograms audiograms = factory.CreateAudiograms();
        // The transducer is a property of the left audiogram set, and the threshold is a property
        // of the audiogram data as a whole; both are checked after reloading.
        audiograms.ACTransducer = AudiometryData.InsertEarphones;
        audiograms.AC.Insert(1000, 40, AudiogramStatus.NoStatus);
        audiogramData.Audiogram[StrictSide.Left] = audiograms;
        audiogramData.AudibleContrastThreshold = 6.5;
        fittingSession.ActiveSession.AudiogramData = audiogramData;
        fittingSession.SaveActiveSession();
        officeSystem.Disconnect();

        var reconnected = Connect(provider, databasePath);
        IClientManager reconnectedClients = reconnected.DataProvider.GetClientManager();
        ISessionManager sessionManager = reconnectedClients.GetSessionManager(reconnectedClients.GetClientIds().Single());
        ISessionData loaded = sessionManager.LoadSessionData(sessionManager.GetSessionIds().Single());
        reconnected.Disconnect();
        File.Delete(databasePath);

        Assert.Equal(AudiometryData.InsertEarphones, loaded.AudiogramData.Audiogram[StrictSide.Left].ACTransducer);
        Assert.Equal(6.5, loaded.AudiogramData.AudibleContrastThreshold);
    }

    [Fact]
    public void ClientExportedToAnNhaxFileIsImportedAgain()
    {
        string filePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".nhax");
        using var provider = Compose();

        // SequentialWriteOnly opens the nhax file for export; no database initialization is needed
        // for this provider.
        var export = Connect(provider, $"FilePath=\"{filePath}\" AccessMode=\"SequentialWriteOnly\"", DataProviderId.Nhax);
        IClientManager exportClients = export.DataProvider.GetClientManager();
        IClientData client = exportClients.CreateClient();
        client.FirstName = "Ada";
        client.LastName = "Lovelace";
        exportClients.SaveClientData(client);
        export.Disconnect();

        // The same file is opened again ReadOnly, and a single client is expected in it.
        var import = Connect(provider, $"FilePath=\"{filePath}\" AccessMode=\"ReadOnly\"", DataProviderId.Nhax);
        IClientManager importClients = import.DataProvider.GetClientManager();
        IClientData imported = importClients.LoadClientData(importClients.GetClientIds().Single());
        import.Disconnect();
        File.Delete(filePath);

        // Comparing one tuple checks both names in a single assertion.
        Assert.Equal(("Ada", "Lovelace"), (imported.FirstName, imported.LastName));
    }

    [Fact]
    public void ClientCopiedFromTheDatabaseAndANewClientAreBothExportedToAnNhaxFile()
    {
        string databasePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
        string filePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".nhax");
        using var provider = Compose();
        provider.Resolve<IDbInitialization>().InitializeStandaloneDatabase(
            new StandaloneDatabaseConfiguration { SqliteDatabasePath = databasePath }, new OfficeConfiguration());

        var database = Connect(provider, databasePath);
        IClientManager databaseClients = database.DataProvider.GetClientManager();
        IClientData stored = databaseClients.CreateClient();
        stored.FirstName = "Ada";
        stored.LastName = "Lovelace";
        stored = databaseClients.SaveClientData(stored);

        // The database connection stays open while the export file is written, so the client
        // loaded from it is saved straight into the export.
        var export = Connect(provider, $"FilePath=\"{filePath}\" AccessMode=\"SequentialWriteOnly\"", DataProviderId.Nhax);
        IClientManager exportClients = export.DataProvider.GetClientManager();
        // The stored client comes from the database save and is written to the export unchanged.
        exportClients.SaveClientData(stored);
        IClientData created = exportClients.CreateClient();
        created.FirstName = "Charles";
        created.LastName = "Babbage";
        exportClients.SaveClientData(created);
        export.Disconnect();
        // The export is closed first; the database is no longer needed once both clients are in
        // the file.
        database.Disconnect();
        File.Delete(databasePath);

        var import = Connect(provider, $"FilePath=\"{filePath}\" AccessMode=\"ReadOnly\"", DataProviderId.Nhax);
        IClientManager importClients = import.DataProvider.GetClientManager();
        // Sorting the last names makes the check independent of the order in which the file
        // returns its clients.
        var names = importClients.GetClientIds().Select(id => importClients.LoadClientData(id).LastName).OrderBy(name => name).ToList();
        import.Disconnect();
        File.Delete(filePath);

        // Both the copied client and the newly created one must be in the file.
        Assert.Equal(new[] { "Babbage", "Lovelace" }, names);
    }
}
