using System.Reflection;
using DryIoc;
using DryIoc.Microsoft.DependencyInjection;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.Genie.Composition;
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpConfig.Core;

namespace Phoenix.Application.Tests;

/// <summary>Shares the program-wide service locator and log files with the other start tests: they run one at a time.</summary>
[Collection("Start")]
public class OfficeSessionTests
{
    /// <summary>
    /// A service the start's container gets from outside the application layer and the compositions this test runs (as
    /// in CompositionTests, without the office, which the business-logic composition now brings). Not connected: any
    /// call fails.
    /// </summary>
    private static readonly Type[] Outside =
    {
        typeof(Syrora.MpConfig.IQueryHipcModel),
        typeof(Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager.IInstrumentSelectionManager),
        typeof(Galmeria.Phoenix.BusinessLogic.DetectConnectManager.ITelririaProgrammerManager),
        typeof(Galmeria.Phoenix.BusinessLogic.DetectConnectManager.ICommunicationMediumDetectionManager),
        typeof(Galmeria.Phoenix.BusinessLogic.TinnitusManager.ITinnitusManager),
        typeof(Galmeria.Phoenix.BusinessLogic.MemoryDataManager.IMemoryDataManager),
        typeof(Galmeria.Phoenix.BusinessLogic.ClientManager.IClinicalDataManager),
        typeof(Galmeria.Phoenix.BusinessLogic.BusinessLogicOrchestrator.IBusinessLogicOrchestrator),
        typeof(Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingManager.ICoreDumpFlowProcessor),
        typeof(ILocalizationTextProvider),
        typeof(IAudiogramConfirmationService),
        typeof(IOfficeEventHandler),
        typeof(IViewController),
        typeof(IInsituConfirmationService),
        // The device layer's host services (the Windows composition and the product's model data).
        typeof(Syrora.MpHal.HardwareAbstractionInterfaces.IRemoteNegotiatedVersionProvider),
        typeof(Syrora.MpHal.MediumDetectionManager.IMediumDetectionManager),
    };

    /// <summary>
    /// The variability model of a configuration database without variants (the product's database is not shipped): no
    /// variation has a variant.
    /// </summary>
    public class NoVariants : DispatchProxy
    {
        protected override object Invoke(MethodInfo targetMethod, object[] args) =>
            targetMethod.ReturnType.IsArray ? Array.CreateInstance(targetMethod.ReturnType.GetElementType()!, 0) : null;
    }

    private static object NotConnectedOf(Type type) =>
        typeof(DispatchProxy).GetMethod(nameof(DispatchProxy.Create), 2, Type.EmptyTypes)!
            .MakeGenericMethod(type, typeof(StartComposition.NotConnected)).Invoke(null, null)!;

    /// <summary>The start's registrations (ContainerBuilder's order), the outside services not connected.</summary>
    private static IContainer Compose()
    {
        var container = new Container().WithDependencyInjectionAdapter();
        var registrator = (IRegistrator)container;
        var serviceCollection = new ServiceCollection();
        new Galmeria.Phoenix.Application.Bootstrapper.Composition.ContainerConfiguration().Configure(registrator);
        new Galmeria.Phoenix.Common.Composition.Windows.ContainerConfiguration().Configure(serviceCollection);
        new Galmeria.Phoenix.Configuration.Composition.ContainerConfiguration().Configure(serviceCollection);
        Syrora.MpConfig.Composition.ContainerConfiguration.Configure(serviceCollection);
        new Galmeria.Phoenix.BusinessLogic.Composition.ContainerConfiguration().Configure(registrator);
        new Galmeria.Phoenix.BusinessLogic.Composition.CloudTransportExportsProvider().RegisterExports(registrator);
        new Galmeria.Phoenix.HardwareAbstraction.Composition.ContainerConfiguration().Configure(registrator);
        new Syrora.MpHal.Composition.Common.ContainerConfiguration().Configure(serviceCollection);
        Syrora.MpHal.Composition.Common.Extensions.EmulationComposition.Composition.Configure(serviceCollection);
        new Syrora.MpHal.Composition.Extensions.ContainerConfiguration().Configure(serviceCollection);
        new Galmeria.Phoenix.Application.Composition.ContainerConfiguration().Configure(registrator);
        new GenieCompositionExportProvider().RegisterExports(registrator);
        container.Populate(serviceCollection);
        foreach (var type in Outside)
        {
            container.RegisterInstance(type, NotConnectedOf(type), IfAlreadyRegistered.Replace);
        }

        container.RegisterInstance(typeof(Syrora.MpConfig.IQueryVariabilityModel),
            DispatchProxy.Create<Syrora.MpConfig.IQueryVariabilityModel, NoVariants>(), IfAlreadyRegistered.Replace);

        var serviceLocator = container.Resolve<IServiceLocator>();
        ServiceLocator.SetLocatorProvider(() => serviceLocator);
        return container;
    }

    [Fact]
    public async Task AFittingSessionSavedToTheStandaloneDatabaseLoadsBackIntoANewFittingSession()
    {
        string databasePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
        var container = Compose();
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
