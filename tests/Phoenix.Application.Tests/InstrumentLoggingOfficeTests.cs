using DryIoc;
using Galmeria.Phoenix;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;

namespace Phoenix.Application.Tests;

[Collection("Start")]
public class InstrumentLoggingOfficeTests
{
    [Fact]
    public void LoggingDownloadedFromTheInstrumentIsSavedForTheOpenClientAndLoadsBackForItsNextFittingSession()
    {
        string databasePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
        var container = StartComposition.Compose();
        try
        {
            var connection = OfficeSessionTests.ConnectStandalone(container, databasePath, 1);
            var clients = container.Resolve<IOfficeClientManager>();
            var client = clients.AddClient(connection,
                new OfficeClientData { Summary = new OfficeClientSummary { FirstName = "Ada", LastName = "Lovelace", BirthDate = new DateTime(1960, 12, 10) } });
            container.Resolve<IEnumerable<IPhoenixModule>>().OfType<BusinessTierFacadeModule>().Single().Initialize();
            container.Resolve<ISessionManager>().StartFittingSession("fitting", connection.ToString(), "1.0.0");
            using (var transaction = container.Resolve<ISessionStorage>().GetSessionForWrite("fitting"))
            {
                transaction.Session.MemorySessions = new[] { new Sideable<MemorySession> { Left = new MemorySession { Origin = MemorySessionOrigin.Download, LastSessionOnTime = 42 } } };
                transaction.Commit();
            }
            container.Resolve<IFittingContextController>().SetNewContext(new FittingContext(connection, client.Summary.ClientId, "fitting"));

            // As the data-logging screens (179) tell that the instrument's logging is downloaded; 170's handler saves it on
            // the UI thread.
            container.Resolve<IEventAggregator>().Publish(new InstrumentLoggingDataReadyEvent { FittingSessionId = "fitting" });
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (clients.LoadInstrumentLoggings(client.Summary.ClientId).Count == 0 && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(20);
            }

            // As the client's next fitting session loads the client's instrument loggings (LoadFittingSessionDataAsync).
            var next = new SessionData();
            container.Resolve<IOfficePersister>().AssignInstrumentLoggingData(next, clients.LoadInstrumentLoggings(client.Summary.ClientId));
            container.Resolve<IOfficeSystemManager>().Disconnect(connection);

            Assert.Equal(42u, next.MemorySessions.Single().Left.LastSessionOnTime);
        }
        finally
        {
            ServiceLocator.SetLocatorProvider(null);
            File.Delete(databasePath);
        }
    }
}
