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
    public async Task LoggingDownloadedFromTheInstrumentIsSavedForTheOpenClientAndLoadsBackForItsNextFittingSession()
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
            // Opening the client: the application gives the client its own fitting session (170's conditions, on the UI thread).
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

            string fittingSessionId = context.GetCurrentContext().FittingSessionId;
            using (var transaction = container.Resolve<ISessionStorage>().GetSessionForWrite(fittingSessionId))
            {
                transaction.Session.MemorySessions = new[] { new Sideable<MemorySession> { Left = new MemorySession { Origin = MemorySessionOrigin.Download, LastSessionOnTime = 42 } } };
                transaction.Commit();
            }

            // As the data-logging screens (179) tell that the instrument's logging is downloaded; 170's handler saves it on
            // the UI thread (the context this test started the program's event aggregator on, free while the test waits).
            container.Resolve<IEventAggregator>().Publish(new InstrumentLoggingDataReadyEvent { FittingSessionId = fittingSessionId });
            while (clients.LoadInstrumentLoggings(client.Summary.ClientId).Count == 0 && DateTime.UtcNow < deadline)
            {
                await Task.Delay(20);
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
