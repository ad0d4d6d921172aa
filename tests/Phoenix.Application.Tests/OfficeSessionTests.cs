using DryIoc;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.CommonUI.Preferences;
using Oas = Galmeria.Office.DataProvider;

namespace Phoenix.Application.Tests;

/// <summary>Shares the program-wide service locator and log files with the other start tests: they run one at a time.</summary>
[Collection("Start")]
public class OfficeSessionTests
{
    [Fact]
    public async Task AFittingSessionSavedToTheStandaloneDatabaseLoadsBackIntoANewFittingSession()
    {
        string databasePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
        var container = StartComposition.Compose();
        try
        {
            var officeSystemManager = container.Resolve<IOfficeSystemManager>();
            var connection = ConnectStandalone(container, databasePath, 1);
            var client = container.Resolve<IOfficeClientManager>().AddClient(connection,
                new OfficeClientData { Summary = new OfficeClientSummary { FirstName = "Ada", LastName = "Lovelace", BirthDate = new DateTime(1960, 12, 10) } });

            // The program's session manager (175's cached layer over the business logic's): a fitting session for the client (its
            // clinical data as the client's loading leaves them), saved to the office, and loaded into a new fitting
            // session from the office session it was saved as.
            var sessionManager = container.Resolve<ISessionManager>();
            var sessionStorage = container.Resolve<ISessionStorage>();
            sessionManager.StartFittingSession("fitting", connection.ToString(), "1.0.0");
            using (var transaction = sessionStorage.GetSessionForWrite("fitting"))
            {
                transaction.Session.ClientData = new ClientData
                {
                    ClinicalPatient = new ClinicalPatient { AgeInMonths = 540, Gender = GenderId.Female, LanguageCode = "English" },
                    SocialClient = new SocialClient(),
                };
                // No instruments selected yet: an initial fit (LoadClientDataInternal's EnsureValidFittingMode).
                transaction.Session.FittingControlState.FittingMode = FittingMode.InitialFit;
                transaction.Commit();
            }

            // As the save screen hands it over (179), here without localized texts.
            var localizedFittingInformation = new LocalizedFittingInformation
            {
                CommonInformation = Array.Empty<LocalizedInformation>(),
                Information = new Sideable<LocalizedInformation[]> { Left = Array.Empty<LocalizedInformation>(), Right = Array.Empty<LocalizedInformation>() },
            };
            await sessionManager.SaveSessionDataAsync("fitting", client.Summary.ClientId.ToString(), localizedFittingInformation);
            var officeSessionId = sessionStorage.GetSessionForRead("fitting").OfficeSession.OfficeSessionId;
            await sessionManager.LoadSessionDataAsync("loaded", officeSessionId);
            officeSystemManager.Disconnect(connection);

            var loaded = sessionStorage.GetSessionForRead("loaded");
            Assert.Equal((540, GenderId.Female, "English"),
                (loaded.ClientData.ClinicalPatient.AgeInMonths, loaded.ClientData.ClinicalPatient.Gender, loaded.ClientData.ClinicalPatient.LanguageCode));
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
            File.Delete(databasePath);
        }
    }

    [Fact]
    public async Task ClientsExportedToAnotherDatabaseAreReadThereAndAClientWithAnInvalidSessionIsInTheMigratorsReport()
    {
        string sourcePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
        string destinationPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
        var container = StartComposition.Compose();
        try
        {
            // Both databases of the program's own module (sessions of another manufacturer's module are not exported).
            var source = ConnectStandalone(container, sourcePath, (int)Oas.ModuleId.PhoenixGenie);
            var destination = ConnectStandalone(container, destinationPath, (int)Oas.ModuleId.PhoenixGenie);
            var connections = container.Resolve<IOasConnectionManager>();
            var factory = container.Resolve<Oas.IOasDataProviderFactory>();
            // Ada's session holds the left instrument's selection and fitting; Bob's only the selection, which the source repairs
            // (a session of this module must have a fitting for a selected instrument) when it gives the session.
            foreach (var (name, items) in new[] { ("Ada", new[] { Oas.DataItemId.SelectionData, Oas.DataItemId.FittingData }), ("Bob", new[] { Oas.DataItemId.SelectionData }) })
            {
                var clients = connections.GetConnection(source).DataProvider.GetClientManager();
                var client = clients.CreateClient();
                client.FirstName = name;
                clients.SetActiveClient(clients.SaveClientData(client).ClientId);
                var session = connections.GetConnection(source).DataProvider.GetActiveClient().GetActiveFittingSession();
                session.LoadActiveSession();
                foreach (var item in items)
                {
                    session.ActiveSession.SetItem(Oas.StrictSide.Left, factory.CreateDataItem(item, name, 3, item.ToString()));
                }
                session.ActiveSession.SessionSummary.SelectedInstruments[Oas.StrictSide.Left] = factory.CreateInstrumentSummary("Instrument", "1234");
                session.SaveActiveSession();
            }

            // As the export dialog (174): a migrator from the fitting's office to the other, started for all clients; it ends
            // with the finished event the dialog waits for.
            var finished = new TaskCompletionSource<OfficeMigratorInfo>();
            container.Resolve<IEventAggregator>().Subscribe<MigrationFinishedEvent>(e => finished.TrySetResult(e.MigrationInfo), EventThread.Publisher, true);
            var migrators = container.Resolve<IOfficeDataMigratorManager>();
            var migrator = migrators.OpenOfficeMigrator(source, destination);
            migrators.StartMigration(migrator);
            var info = await finished.Task.WaitAsync(TimeSpan.FromSeconds(30));
            var reports = migrators.GetMigrationErrors(migrator);
            migrators.CloseOfficeMigrator(migrator);

            Assert.Equal((2, 1), (info.ClientsTotalToMigrate, info.ClientsMigrationFailed));
            Assert.Equal(OfficeMigratorErrorType.InvalidSession, reports.SelectMany(r => r.ErrorDetails).Single().ErrorType);
            var exported = connections.GetConnection(destination).DataProvider.GetClientManager();
            Assert.Equal(new[] { "Ada", "Bob" }, exported.GetClientIds().Select(id => exported.LoadClientData(id).FirstName).Order());
            var adasSessions = exported.GetSessionManager(exported.GetClientIds().Single(id => exported.LoadClientData(id).FirstName == "Ada"));
            Assert.Equal("Ada", adasSessions.LoadSessionData(adasSessions.GetSessionIds().Single()).GetItem(Oas.StrictSide.Left, Oas.DataItemId.FittingData).Data);
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
            File.Delete(sourcePath);
            File.Delete(destinationPath);
        }
    }

    [Fact]
    public void AnAudiogramWithNewPointsSavedFromTheAudiogramScreenOpensWithTheClient()
    {
        string databasePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
        var container = StartComposition.Compose();
        try
        {
            var connection = ConnectStandalone(container, databasePath, 1);
            var clients = container.Resolve<IOfficeClientManager>();
            var client = clients.AddClient(connection,
                new OfficeClientData { Summary = new OfficeClientSummary { FirstName = "Ada", LastName = "Lovelace", BirthDate = new DateTime(1960, 12, 10) } });

            // The audiogram screen's new points (174's Audiogram tags each point it adds), saved as ClientAudiogramViewModel saves
            // them: every curve of both sides, each point's tag parsed; the new client's first audiogram has no id yet.
            var points = new Galmeria.Phoenix.CommonUI.Support.AudiogramSupport.Audiogram();
            foreach (var (frequency, level) in new[] { (500.0, 30.0), (1000.0, 40.0), (2000.0, 55.0), (4000.0, 65.0) })
            {
                points.AddPoint(frequency, level);
            }
            OfficeAudiogram Curve(IEnumerable<Galmeria.Phoenix.CommonUI.Support.AudiogramSupport.AudiogramPoint> curve) => new()
            {
                Frequencies = curve.Select(p => p.Frequency).ToArray(),
                Values = curve.Select(p => p.Value).ToArray(),
                MeasurementPointTags = curve.Select(p => new OfficeMeasurementPointTag { Frequency = p.Frequency, MeasurementTag = Enum.Parse<OfficeAudiogramMeasurementTag>(p.MeasurementPointTag) }).ToArray(),
            };
            var none = Array.Empty<Galmeria.Phoenix.CommonUI.Support.AudiogramSupport.AudiogramPoint>();
            clients.AddAudiogram(client.Summary.ClientId, new OfficeAudiogramData
            {
                CreationDate = DateTime.Now,
                Audiogram = new Sideable<OfficeAudiogramSet>
                {
                    Left = new OfficeAudiogramSet { ACAudiogram = Curve(points), BCAudiogram = Curve(none), UCLAudiogram = Curve(none) },
                    Right = new OfficeAudiogramSet { ACAudiogram = Curve(none), BCAudiogram = Curve(none), UCLAudiogram = Curve(none) },
                },
            });

            // Opening the client: its latest audiogram loads into its fitting session (with the fitter's audiometry preferences).
            var sessionManager = container.Resolve<ISessionManager>();
            sessionManager.StartFittingSession("fitting", connection.ToString(), "1.0.0");
            using (var transaction = container.Resolve<ISessionStorage>().GetSessionForWrite("fitting"))
            {
                transaction.Session.ClientData = new ClientData { ClinicalPatient = new ClinicalPatient(), SocialClient = new SocialClient() };
                transaction.Session.HcpPreferences = new HcpPreferenceData { AudiometryTransducer = "DD45", AudiometryMethod = "Manual", MeasurementUnit = "HTL" };
                transaction.Commit();
            }
            sessionManager.LoadLatestAudiogram("fitting", client.Summary.ClientId.ToString());
            container.Resolve<IOfficeSystemManager>().Disconnect(connection);

            var ac = container.Resolve<ISessionStorage>().GetSessionForRead("fitting").ClientData.ClinicalPatient.MeasuredAudiograms.Left.ACAudiogram;
            Assert.Equal(new[] { 30.0, 40, 55, 65 }, ac.Values);
            Assert.All(ac.MeasurementPointTags, tag => Assert.Equal(AudiogramMeasurementTag.HTL, tag.MeasurementTag));
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
            File.Delete(databasePath);
        }
    }

    [Fact]
    public async Task AClientWhoseAudiogramWasMeasuredWithHeadphonesOpensTheFirstTime()
    {
        string databasePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
        StartComposition.UseProgramSettings();
        var container = StartComposition.Compose();
        try
        {
            var connection = ConnectStandalone(container, databasePath, 1);
            var clients = container.Resolve<IOfficeClientManager>();
            var client = clients.AddClient(connection,
                new OfficeClientData { Summary = new OfficeClientSummary { FirstName = "Ada", LastName = "Lovelace", BirthDate = new DateTime(1960, 12, 10) } });
            // The client's stored audiogram, measured with headphones; the client has no session and no rationale yet.
            var none = new OfficeAudiogram { Frequencies = Array.Empty<double>(), Values = Array.Empty<double>(), MeasurementPointTags = Array.Empty<OfficeMeasurementPointTag>() };
            var measured = new OfficeAudiogram
            {
                Frequencies = new[] { 500.0, 1000, 2000, 4000 },
                Values = new[] { 30.0, 40, 55, 65 },
                MeasurementPointTags = new[] { 500.0, 1000, 2000, 4000 }.Select(f => new OfficeMeasurementPointTag { Frequency = f, MeasurementTag = OfficeAudiogramMeasurementTag.Unmasked }).ToArray(),
            };
            clients.AddAudiogram(client.Summary.ClientId, new OfficeAudiogramData
            {
                CreationDate = DateTime.Now,
                Audiogram = new Sideable<OfficeAudiogramSet>
                {
                    Left = new OfficeAudiogramSet { ACAudiogram = measured, BCAudiogram = none, UCLAudiogram = none, AudiometryData = OfficeAudiometryData.Headphones },
                    Right = new OfficeAudiogramSet { ACAudiogram = none, BCAudiogram = none, UCLAudiogram = none, AudiometryData = OfficeAudiometryData.Headphones },
                },
            });
            container.Resolve<IEnumerable<IPhoenixModule>>().OfType<BusinessTierFacadeModule>().Single().Initialize();
            container.Resolve<ISessionManager>().StartFittingSession("fitting", connection.ToString(), "1.0.0");
            // Opening the client (170's conditions give it its own fitting session, on the UI thread), then the state machine's
            // load of the client's data.
            var context = container.Resolve<IFittingContextController>();
            int refreshes = 0;
            container.Resolve<IEventAggregator>().Subscribe<ApplicationStateTransitionsRefreshSuggestedEvent>(_ => Interlocked.Increment(ref refreshes), EventThread.CurrentThread, true);
            context.SetNewContext(new FittingContext(connection, client.Summary.ClientId, "fitting"));
            var deadline = DateTime.UtcNow.AddSeconds(20);
            // Each of the conditions' two passes (the client's context, then its own session's) ends with a refresh.
            while (Volatile.Read(ref refreshes) < 2 && DateTime.UtcNow < deadline)
            {
                await Task.Delay(20);
            }
            // The fitter's audiometry preferences, as the existing office tests give them: headphones (174's default transducer).
            using (var transaction = container.Resolve<ISessionStorage>().GetSessionForWrite(context.GetCurrentContext().FittingSessionId))
            {
                transaction.Session.HcpPreferences = new HcpPreferenceData { AudiometryTransducer = "Tdh39", AudiometryMethod = "Manual", MeasurementUnit = "HTL" };
                transaction.Commit();
            }
            container.Resolve<ICommandCatalog>().GetCommand(CommandNames.LoadStandaloneDataCommand).Execute(null);
            container.Resolve<IOfficeSystemManager>().Disconnect(connection);

            var loaded = container.Resolve<ISessionStorage>().GetSessionForRead(context.GetCurrentContext().FittingSessionId);
            Assert.True(loaded.IsCompleted);
            Assert.Equal(new[] { 30.0, 40, 55, 65 }, loaded.ClientData.ClinicalPatient.MeasuredAudiograms.Left.ACAudiogram.Values);
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
            File.Delete(databasePath);
        }
    }

    [Fact]
    public async Task AClientWithAStoredAudiogramOpensWithTheProgramsDocumentsAndTheFactoryDefaultPreferences()
    {
        // The program's settings: the documents it ships in its ConfigurationData, none of the test's own; the installation's
        // data folder holds the product's configuration database.
        StartComposition.UseProgramSettings(("CommonApplicationData", StartComposition.ProductDataFolder));
        string databasePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
        var container = StartComposition.Compose();
        try
        {
            var connection = ConnectStandalone(container, databasePath, 1);
            var clients = container.Resolve<IOfficeClientManager>();
            // A client without a birth date, with an audiogram stored in the office.
            var client = clients.AddClient(connection, new OfficeClientData { Summary = new OfficeClientSummary { FirstName = "Ada", LastName = "Lovelace" } });
            OfficeAudiogram Curve(params double[] values) => new()
            {
                Frequencies = new[] { 500.0, 1000, 2000, 4000 }.Take(values.Length).ToArray(),
                Values = values,
                MeasurementPointTags = Array.Empty<OfficeMeasurementPointTag>(),
            };
            clients.AddAudiogram(client.Summary.ClientId, new OfficeAudiogramData
            {
                CreationDate = DateTime.Now,
                Audiogram = new Sideable<OfficeAudiogramSet>
                {
                    Left = new OfficeAudiogramSet { ACAudiogram = Curve(30, 40, 55, 65), BCAudiogram = Curve(), UCLAudiogram = Curve() },
                    Right = new OfficeAudiogramSet { ACAudiogram = Curve(), BCAudiogram = Curve(), UCLAudiogram = Curve() },
                },
            });

            // A fresh installation: the factory defaults (172) of the fitter's preference storage (179's HCPPreferenceStorage) give
            // a preference of the context's session, which has none; saving it commits the preferences to the session; then the
            // client is opened as the client step's navigation flow loads it (LoadStandaloneDataCommand).
            var sessionManager = container.Resolve<ISessionManager>();
            sessionManager.StartFittingSession("fitting", connection.ToString(), "1.0.0");
            container.Resolve<IFittingContextController>().SetNewContext(new FittingContext(connection, client.Summary.ClientId, "fitting"));
            var transducer = new PreferencePath { Category = "Audiogram", Context = "Standard", Element = "AudiometryTransducer" };
            var persister = container.Resolve<IPreferencePersister>();
            persister.SaveValue(transducer, container.Resolve<IPreferenceFactoryDefaultsManager>().GetDefaultValue<AudiometryTransducer>(transducer), StorageScope.HCP);
            persister.Commit();
            await sessionManager.LoadFittingSessionDataAsync("fitting", client.Summary.ClientId.ToString(), connection.ToString());
            var languages = container.Resolve<Galmeria.Phoenix.BusinessLogic.ClientManager.IClinicalDataManager>().GetIsoLanguageCodes("fitting");
            container.Resolve<IOfficeSystemManager>().Disconnect(connection);

            var patient = container.Resolve<ISessionStorage>().GetSessionForRead("fitting").ClientData.ClinicalPatient;
            Assert.Equal(new[] { 30.0, 40, 55, 65 }, patient.MeasuredAudiograms.Left.ACAudiogram.Values);
            Assert.Equal((AudiometryTransducer.AirConduction, AudiometryUnit.dBHL, 840), (patient.Audiometry.AudiometryTransducer, patient.Audiometry.AudiometryUnit, patient.AgeInMonths));
            Assert.Contains("English", languages);
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
            File.Delete(databasePath);
        }
    }

    /// <summary>
    /// A fitting saved in the first format (class version 0) without prod regs: loading it validates and upgrades it
    /// (SessionManagerImplementation's Validate with upgrade) to the current format.
    /// </summary>
    [Fact]
    public void AVersion0FittingWithoutProdRegsIsUpgradedWhenItsSessionIsLoaded()
    {
        var container = StartComposition.Compose();
        try
        {
            var item = new DataItem { DataType = DataItemType.FittingData, Data = "<FittingData><ClassVersion><MajorVersion>0</MajorVersion><MinorVersion>0</MinorVersion></ClassVersion><Side>Left</Side></FittingData>" };
            var result = container.Resolve<IOfficePersister>().Validate(new OfficeSessionData { Data = new Sideable<DataItem[]> { Left = new[] { item } } }, true);

            Assert.Equal(ValidationResult.Current, result.Result);
            Assert.Contains("<MajorVersion>1</MajorVersion>", item.Data);
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
        }
    }

    /// <summary>As OfficeSetup.InitializeOffice: the standalone database prepared, then the office connected to it.</summary>
    internal static OfficeConnectionKey ConnectStandalone(IContainer container, string databasePath, int moduleId)
    {
        var officeConfiguration = new OfficeConfiguration(Guid.NewGuid().ToString(), moduleId, "Fitter");
        var connection = container.Resolve<IOfficeSystemManager>().Connect(new OfficeConnectionParameters
        {
            ApplicationGuid = officeConfiguration.ApplicationGuid,
            UserName = officeConfiguration.UserName,
            ModuleId = officeConfiguration.ModuleId,
            Provider = OfficeId.StandAlone,
            ConnectionString = container.Resolve<IDbInitialization>().InitializeStandaloneDatabase(
                new StandaloneDatabaseConfiguration(databasePath, new MigrationOptions(true, Path.GetTempPath())), officeConfiguration),
        });
        Assert.Equal(OfficeConnectionStatus.Connected, connection.ConnectionStatus);
        return connection;
    }
}
