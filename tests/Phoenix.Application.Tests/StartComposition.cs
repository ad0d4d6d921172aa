using System.Reflection;
using DryIoc;
using DryIoc.Microsoft.DependencyInjection;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Application.Composition;
using Galmeria.Phoenix.Application.Genie.Composition;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Microsoft.Extensions.DependencyInjection;
using Syrora.MpConfig.Core;
namespace Phoenix.Application.Tests;

/// <summary>The start's registrations (ContainerBuilder's order) with the services from outside not connected.</summary>
public static class StartComposition
{
    /// <summary>
    /// A service the start's container gets from outside the application layer and the compositions this test runs: the
    /// business-logic managers the business-logic composition cannot build here (their parts or imports are not in the
    /// build: the detect/connect manager, the measurement data engine, the office; the device layer's Windows composition),
    /// the configuration database (product data, not shipped) and the WPF user interface (not built here). Not connected:
    /// any call fails.
    /// </summary>
    public class NotConnected : DispatchProxy
    {
        protected override object Invoke(MethodInfo targetMethod, object[] args) =>
            throw new InvalidOperationException(targetMethod.DeclaringType!.Name + "." + targetMethod.Name + " is not connected");
    }

    private static readonly Type[] Outside =
    {
        typeof(Syrora.MpConfig.IQueryVariabilityModel),
        typeof(Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager.IInstrumentSelectionManager),
        typeof(Galmeria.Phoenix.BusinessLogic.DetectConnectManager.ITelririaProgrammerManager),
        typeof(Galmeria.Phoenix.BusinessLogic.DetectConnectManager.ICommunicationMediumDetectionManager),
        typeof(Galmeria.Phoenix.BusinessLogic.TinnitusManager.ITinnitusManager),
        typeof(Galmeria.Phoenix.BusinessLogic.Office.IOfficeSessionManager),
        typeof(Galmeria.Phoenix.BusinessLogic.Office.IOfficeClientManager),
        typeof(Galmeria.Phoenix.BusinessLogic.MemoryDataManager.IMemoryDataManager),
        typeof(Galmeria.Phoenix.BusinessLogic.ClientManager.IClinicalDataManager),
        typeof(Galmeria.Phoenix.BusinessLogic.BusinessLogicOrchestrator.IBusinessLogicOrchestrator),
        typeof(Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingManager.ICoreDumpFlowProcessor),
        typeof(ILocalizationTextProvider),
        typeof(IAudiogramConfirmationService),
        typeof(IOfficeEventHandler),
        typeof(IViewController),
        typeof(IInsituConfirmationService),
        typeof(Galmeria.Phoenix.BusinessLogic.Office.IOfficeSystemManager),
        // The WPF side of the application's modules (174's fitting support, 172's app configuration, 181's connection status,
        // installation id and tinnitus acknowledgement: their net10.0-windows builds).
        typeof(Galmeria.Phoenix.CommonUI.IProvideFittingSession),
        typeof(Galmeria.Phoenix.CommonUI.Shell.IAppConfiguration),
        typeof(Galmeria.Phoenix.Application.RemoteAssistance.ConnectionStatus.IRemoteAssistanceConnectionStatus),
        typeof(Galmeria.Phoenix.Application.RemoteAssistance.InstallationId.IRemoteAssistanceInstallationIdProvider),
        typeof(Galmeria.Phoenix.Application.RemoteAssistance.Acknowledgements.IRemoteAssistanceTinnitusAcknowledgement),
    };

    /// <summary>
    /// The instrument model (HIPC) the configuration database would hold: the device layer tests' model, written into a
    /// configuration database by MpConfig's own package writer and read by 012's HipcModelService as MpConfig's composition
    /// creates it (as tests/Phoenix.BusinessLogic.Tests ProductModels do); written once per test run.
    /// </summary>
    private static readonly Lazy<Syrora.MpConfig.IQueryHipcModel> HipcModel =
        new(() => new DeviceLayer.Engines.Tests.ModelFixture().Compose().GetRequiredService<Syrora.MpConfig.IQueryHipcModel>());

    public static object NotConnectedOf(Type type) =>
        typeof(DispatchProxy).GetMethod(nameof(DispatchProxy.Create), 2, Type.EmptyTypes)!.MakeGenericMethod(type, typeof(NotConnected)).Invoke(null, null)!;

    /// <summary>The start's registrations with the outside services not connected, and the service locator set.</summary>
    public static IContainer Compose()
    {
        // The registrations ContainerBuilder runs, in its order: the bootstrapper's (Prism, bootstrapper services), the
        // configuration's, the business logic's (its [Export]s and the cloud transport), the hardware abstraction's, the
        // device layer's (its shared part; the Windows parts are not in this net10.0 test), the emulation and extension
        // compositions, the application's, the brand's; then the service collection is populated into the container.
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
        // The device layer's Windows composition runs its Windows parts, then this shared one.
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
        container.RegisterInstance(HipcModel.Value, IfAlreadyRegistered.Replace);
        // As DryIocBootstrapper.ConfigureServiceLocator.
        var serviceLocator = container.Resolve<IServiceLocator>();
        ServiceLocator.SetLocatorProvider(() => serviceLocator);
        return container;
    }
}
