using DryIoc;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;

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
            // As OfficeSetup.InitializeOffice: the standalone database prepared, then the office connected to it.
            var officeConfiguration = new OfficeConfiguration(Guid.NewGuid().ToString(), 1, "Fitter");
            var officeSystemManager = container.Resolve<IOfficeSystemManager>();
            var connection = officeSystemManager.Connect(new OfficeConnectionParameters
            {
                ApplicationGuid = officeConfiguration.ApplicationGuid,
                UserName = officeConfiguration.UserName,
                ModuleId = officeConfiguration.ModuleId,
                Provider = OfficeId.StandAlone,
                ConnectionString = container.Resolve<IDbInitialization>().InitializeStandaloneDatabase(
                    new StandaloneDatabaseConfiguration(databasePath, new MigrationOptions(true, Path.GetTempPath())), officeConfiguration),
            });
            Assert.Equal(OfficeConnectionStatus.Connected, connection.ConnectionStatus);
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
}
